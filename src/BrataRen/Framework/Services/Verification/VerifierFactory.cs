/*
 * Static factory for receipt verifiers. Both overloads return a GooglePlayVerifier without reading
 * platform. The coroutine overload wraps the controller in an HTTP adapter with a timeout argument
 * of 5, instead of the 15 used by VerifierAbstract.
 */
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;

namespace BrataRen.Framework.Services.Verification
{
	public class VerifierFactory {

        public VerifierFactory()
        {
            
        }
		public static IVerifier create(string platform, IHttpAdapter httpAdapter)
		{
			return new GooglePlayVerifier(httpAdapter);
		}

	    public static IVerifier create(string platform, ICoroutineController coroutineController)
	    {
	        return create(platform, new HttpAdapterUnityImpl(coroutineController, 5f));
	    }	
	}
}
