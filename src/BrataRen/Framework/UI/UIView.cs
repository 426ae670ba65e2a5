namespace BrataRen.Framework.UI
{
    /// <summary>
    /// A screen of the UI, known to the navigation controller by its viewId. Its transitions are
    /// set as the Inspector would set them, and it registers itself when it wakes.
    /// </summary>
    public class UIView : UIEventDispatcher
    {
        public string viewId;
        public bool alwaysShow;
        public TransitionParameters transitionIn = new TransitionParameters();
        public TransitionParameters transitionOut = new TransitionParameters();

        public TransitionParameters GetTransitionInParameters()
        {
            return transitionIn;
        }

        public TransitionParameters GetTransitionOutParameters()
        {
            return transitionOut;
        }

        protected override void Awake()
        {
            base.Awake();
            NavController.RegisterView(this);
        }
    }
}
