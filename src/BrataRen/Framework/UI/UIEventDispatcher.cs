/*
 * Two Unity components for screen navigation. UIEventDispatcher finds the scene's
 * UINavigationController in Awake and exposes it and its event system to subclasses.
 * UINavigationController holds four collections: every registered view; a stack of shown views
 * whose last entry is the top; controllers keyed by view id that get appear and disappear calls;
 * and a set of views still animating. Push, pop and close change the stack, switch game objects on
 * or off, and start TransitionController animations. The animations' completion callbacks clear
 * the animating set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.CityMerge.Data;

namespace BrataRen.Framework.UI
{
	public class UIEventDispatcher : MonoBehaviour
	{
		protected UINavigationController uiNavigationController;

		#region SYSTEM

		protected UIEventSystem EventSystem
		{
			// Throws NullReferenceException if Awake found no UINavigationController.
			get { return uiNavigationController.EventSystem; }
		}

		protected UINavigationController NavController
		{
			get { return uiNavigationController; }
		}

		protected T GetNavController<T>()
		{
		    // A MonoBehaviour is not IConvertible, so Convert.ChangeType returns the controller
		    // only when T is exactly its runtime type; a base class or interface throws
		    // InvalidCastException.
		    return (T)Convert.ChangeType(uiNavigationController, typeof(T));
		}

		/// <summary>
		/// Subclasses overriding Awake must call base, or the navigation controller stays null.
		/// </summary>
		protected virtual void Awake()
		{
			ResolveNavigationController();
		}
		
		protected virtual void ResolveNavigationController()
		{
		    uiNavigationController = FindObjectOfType<UINavigationController>();
		}
		#endregion
		

        #region MESSAGE QUEUE
        protected virtual void SendUIEvent(string eventName, object senderObj, object payload)
        {
            
        }
        #endregion

    }

    public class UINavigationController : MonoBehaviour
    {
	    protected TransitionController transitionController;
		
		/// <summary>
		/// Navigation stack with the top view last; it is created in Awake, so it is null before
		/// then.
		/// </summary>
		protected List<UIView> navigationViews;
		
		protected List<UIView> allViews = new List<UIView>();
		protected Dictionary<string, IUIController> uiControllers = new Dictionary<string, IUIController>();

		/// <summary>
		/// Views whose in or out tween has started and not yet completed; IsInTransition reads it.
		/// </summary>
		private List<UIView> inTransition =new List<UIView>();

		private UIEventSystem uiEventSystem;

		protected UIView top
		{
			get
			{
				if(navigationViews.Count > 0)
				{
					return navigationViews[navigationViews.Count - 1];
				}

				return null;
			}
		}

		public UIEventSystem EventSystem
		{
			get
			{
				// Found lazily and cached; a failed lookup is retried on the next access.
				if (uiEventSystem == null)
				{
					uiEventSystem = FindObjectOfType<UIEventSystem>();
				}

				return uiEventSystem;
			}

		}
		
		/** Is showing any ui panel in its view stack. */
		public bool IsShowingPanel()
		{
			return top != null;
		}

		public UIView CurrentView {
			get {
				if (navigationViews.Count > 0) {
					return navigationViews [navigationViews.Count - 1];
				}

				return null;
			}
		}

		protected virtual void Awake()
		{
			navigationViews = new List<UIView>();
			transitionController = new TransitionController();
		}

		protected virtual void Start()
		{

		}
		
		/** Are we in the middle of a transition? */
		protected virtual bool IsInTransition()
		{
			return inTransition.Count > 0;
		}

		
		/** Get screen controller from type parameter. */
		public T GetController<T>() where T : IUIController
		{
			// Returns the first controller of type T in dictionary order, or default(T) when there
			// is none.
			foreach(KeyValuePair<string, IUIController> pair in uiControllers)
			{
				if(pair.Value is T)
				{
				    return (T) pair.Value;
				}
			}
			
			return default(T);
		}
		
		/** Get screen controller from screen id parameter. */
		protected IUIController GetController(string viewId)
		{
			foreach(KeyValuePair<string, IUIController> pair in uiControllers)
			{
				if(string.Equals(pair.Key, viewId))
				{
					return pair.Value;
				}
			}
			
			return null;
		}
		
		public virtual void RegisterController(IUIController controller, string viewId)
		{
			// The first registration for a view id wins; later ones are only logged.
			if(!uiControllers.ContainsKey(viewId))
			{
				Debug.LogFormat("Registering controller to view: {0}", viewId);
				uiControllers.Add(viewId, controller);
			}
			else
			{
				Debug.LogFormat("There is already a controller attached to {0}, handle stuff from there, sorry", viewId);
			}
		}

		public virtual void RegisterView(UIView view)
		{
			if(!IsViewRegistered(view))
			{
				Debug.LogFormat("Registering view with ID: {0}", view.viewId);
				allViews.Add (view);
				
				// Views not marked alwaysShow start hidden.
				if(!view.alwaysShow)
				{
					view.gameObject.SetActive(false);
				}
				
				// Adds handlers that activate the view when its in transition completes and
				// deactivate it when its out transition completes.
				var tParamsIn = view.GetTransitionInParameters();
				tParamsIn.onComplete += delegate(UIView a)
				{
					view.gameObject.SetActive (true);
				};

				var tParamsOut = view.GetTransitionOutParameters();
				tParamsOut.onComplete += delegate (UIView a)
				{
					view.gameObject.SetActive (false);
				};
			}
		}

		public T GetRegisteredView<T>(string viewId) where T : UIView
		{
			// Null when no view has this id; throws InvalidCastException when the found view is
			// not a T.
			var retVal = allViews.Find (o => o.viewId.Equals (viewId));
			return (T)retVal;
		}
		
		public virtual bool IsViewRegistered(UIView view)
		{
			// The view returned by Find is implicitly converted to bool, so a found view gives
			// true.
			return allViews.Find (o => o == view);
		}
		
		protected virtual bool IsViewRegistered(string viewId)
		{
			return allViews.Find(o => o.viewId.Equals(viewId));
		}
		
		protected virtual UIView GetRegisteredViewById(string viewId)
		{
			return allViews.Find(o => o.viewId.Equals(viewId));
		}

		public virtual void PushView(string viewId, bool transitionOutTop = false)
		{
			// Unknown ids are ignored silently.
			if(IsViewRegistered(viewId))
			{
			    Debug.Log("view pushed : " + viewId);
			    PushView(GetRegisteredViewById(viewId), transitionOutTop);
			}
		}

		public virtual void PushView(UIView screen, bool transitionOutTop = false)
		{
			// With transitionOutTop, the old top animates out and is deactivated when done, but
			// stays in the stack under the new view.
			if(this.top != null && transitionOutTop)
			{
				AddViewInTransition(this.top);
				transitionController.TransitionOutView(this.top, OnTransitionOutComplete);
			}

			IUIController controller = GetController(screen.viewId);
			if (controller != null)
			{
				controller.OnViewAppear();
			}

			screen.gameObject.SetActive(true);
			
			// Nothing checks whether the view is already in the stack, so pushing it again adds a
			// second entry.
			navigationViews.Add(screen);

			AddViewInTransition(this.top);
			transitionController.TransitionInView(this.top, OnTransitionInComplete);
		}

		public virtual void PopView()
		{
			// Count is tested first, so top is not null here. An alwaysShow top stops the pop
			// entirely.
			if (navigationViews.Count > 0 && !top.alwaysShow)
			{
				IUIController controller = GetController(this.top.viewId);
				if (controller != null)
				{
					controller.OnViewDisappear();
				}

				AddViewInTransition(this.top);
				// The out tween starts before removal, and OnTransitionOutComplete deactivates the
				// view when it ends.
				transitionController.TransitionOutView(this.top, OnTransitionOutComplete);

				navigationViews.RemoveAt(navigationViews.Count - 1);

				// The uncovered view is notified, reactivated and animated in, as after a push.
				if(navigationViews.Count > 0)
				{
					controller = GetController(this.top.viewId);
					if (controller != null)
					{
						controller.OnViewAppear();
					}

					this.top.gameObject.SetActive(true);
					AddViewInTransition(this.top);
					transitionController.TransitionInView(this.top, OnTransitionInComplete);
				}
			}
		}

		private void AddViewInTransition(UIView view)
		{
			// Each view is kept at most once, so if two tweens overlap on one view, the first
			// completion removes it.
			if(!inTransition.Contains (view))
			{
				inTransition.Add (view);
			}
		}
		
		public virtual void CloseView(string viewId, bool immediate = false)
		{
			// Unlike PopView, this works on a view anywhere in the stack and does not reactivate
			// the view beneath it.
			UIView screen = GetViewInStack(viewId);

			if (screen != null && !screen.alwaysShow)
			{
			    IUIController controller = GetController(screen.viewId);
			    if (controller != null)
			    {
			        controller.OnViewDisappear();
			    }

			    // immediate skips the tween and calls the out completion directly, deactivating
			    // the view at once.
			    if (!immediate)
			    {
			        AddViewInTransition(screen);
			        transitionController.TransitionOutView(screen, OnTransitionOutComplete);
			    }
			    else
			    {
			        OnTransitionOutComplete(screen);
			    }


			    // The entry leaves the stack right away, even while its out tween is still
			    // running.
			    navigationViews.Remove(screen);
			}
		}
		
		public virtual void CloseCurrentView()
		{
			if(navigationViews.Count > 0)
			{
			var screen = navigationViews[navigationViews.Count - 1];
			CloseView(screen.viewId);
			}
		}

		/// <summary>
		/// Removes the entry without controller calls, transitions or deactivation.
		/// </summary>
		protected void RemoveViewFromStack(string viewId)
		{
			if(IsViewInStack(viewId))
			{
				navigationViews.Remove(GetViewInStack(viewId));
			}
		}

		protected UIView GetViewInStack(string viewId)
		{
			return navigationViews.Find (o => o.viewId == viewId);
		}

		protected void CloseAllViews()
		{
		    // Walks the registered views from last to first; CloseView ignores views that are not
		    // in the stack or are alwaysShow.
		    for (int i = allViews.Count - 1; i >= 0; i--)
		    {
		        CloseView(allViews[i].viewId);
		    }
		}
		
		protected bool IsViewInStack(string viewId)
		{
			return GetViewInStack(viewId) != null;
		}

	    #region UITransition
	    protected virtual void OnTransitionInComplete(UIView view)
	    {
	        inTransition.Remove(view);
	    }

	    protected virtual void OnTransitionOutComplete(UIView view)
	    {
	        // Hides the view and drops it from the animating set.
	        view.gameObject.SetActive(false);
	        inTransition.Remove(view);
	    }
        #endregion
    }
}
