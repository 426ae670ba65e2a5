/*
 * The outcome of a post: a reply, a passed time limit, or a WWW error.
 */
namespace BrataRen.Framework.Http
{
    public enum HttpError
    {
        None,
        Timeout,
        Client
    }
}
