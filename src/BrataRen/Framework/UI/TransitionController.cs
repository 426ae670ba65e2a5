/*
 * Plays one LeanTween animation per view transition. TransitionInView and TransitionOutView take
 * the view's own transition parameters and set the completion callback and target view on them.
 * PerformTransition then picks a tween by transitionType, each lasting duration. When the tween
 * ends, OnTweenComplete passes the target view to the stored callback, which is how the navigation
 * controller learns that a transition has finished.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.UI
{
    public class TransitionController
    {
    	public enum TransitionType {
			SlideIn,
			SlideOut,
			FadeIn,
			FadeOut,
			ScaleUp,
			ScaleDown,
		};
		
		#region config
		
		/// <summary>
		/// Length of every tween started by PerformTransition.
		/// </summary>
		float duration = 0.2f;
		float bgDuration = 0.15f;
		
		#endregion

		public TransitionController()
		{
		}
		
		public void Init()
		{

		}
		
		#region TRANSITIONS
		public void TransitionInView(UIView view, Action<UIView> onComplete)
		{
		    TransitionParameters tParams = view.GetTransitionInParameters();
            // Plain assignment replaces any delegate already held by this parameters object's
            // onComplete.
            tParams.onComplete = onComplete;
            tParams.targetView = view;

            PerformTransition(view, tParams);
		}

		public void TransitionOutView(UIView view, Action<UIView> onComplete )
		{
		    TransitionParameters tParams = view.GetTransitionOutParameters();
            tParams.onComplete = onComplete;
            tParams.targetView = view;			
            PerformTransition(view, tParams);
		}

	    void PerformTransition(UIView view, TransitionParameters tParams)
        {
            GameObject viewObject = view.gameObject;
            
            LTDescr tween = null;
            switch (tParams.transitionType)
            {
                // Slides jump to startVal, then tween anchoredPosition to endVal. The Vector3
                // values are cast to Vector2, so z is dropped. SlideIn and SlideOut run the same
                // code and differ only in the values they are given.
                case TransitionType.SlideIn:
                    viewObject.GetComponent<RectTransform>().anchoredPosition = (Vector2)tParams.startVal;

                    tween = LeanTween.value(viewObject.gameObject, viewObject.GetComponent<RectTransform>().anchoredPosition,(Vector2)tParams.endVal, duration)
					                .setOnUpdate((Vector2 val) => {viewObject.GetComponent<RectTransform>().anchoredPosition = val;});
                    break;
                case TransitionType.SlideOut:
                    viewObject.GetComponent<RectTransform>().anchoredPosition = (Vector2)tParams.startVal;

                    tween = LeanTween.value(viewObject.gameObject, viewObject.GetComponent<RectTransform>().anchoredPosition, (Vector2)tParams.endVal, duration)
                                        .setOnUpdate((Vector2 val) => { viewObject.GetComponent<RectTransform>().anchoredPosition = val; });
                    break;
                // Fades tween CanvasGroup alpha from its current value, with no start value set,
                // so the view needs a CanvasGroup component.
                case TransitionType.FadeIn:
                    tween = LeanTween.alphaCanvas(viewObject.GetComponent<CanvasGroup>(), 1.0f, duration).setEase(LeanTweenType.easeOutSine);
                    break;
                case TransitionType.FadeOut:
                    tween = LeanTween.alphaCanvas(viewObject.GetComponent<CanvasGroup>(), 0f, duration).setEase(LeanTweenType.easeOutSine);
                    break;
                // Scales first reset the start scale, so the tween always runs between zero and
                // one.
                case TransitionType.ScaleUp:
                    viewObject.transform.localScale = Vector3.zero;
                    tween = LeanTween.scale(viewObject, Vector3.one, duration).setEase(LeanTweenType.easeOutBack);
                    break;
                case TransitionType.ScaleDown:
                    viewObject.transform.localScale = Vector3.one;
                    tween = LeanTween.scale(viewObject, Vector3.zero, duration).setEase(LeanTweenType.easeInBack);
                    break;

            }

		    // A transitionType outside these six cases starts no tween, so onComplete is never
		    // called for it.
		    if (tween != null)
            {
                tween.setOnComplete(delegate ()
                {
                    OnTweenComplete(tParams);
                });
            }
        }

		/// <summary>
		/// A null onComplete is skipped; the callback receives targetView.
		/// </summary>
		public void OnTweenComplete(TransitionParameters tParams)
		{
		    if (tParams.onComplete != null)
		    {
                tParams.onComplete(tParams.targetView);
            }
		}
		#endregion
    }

    /// <summary>
    /// PerformTransition reads startVal, endVal and transitionType; the controller fills in
    /// onComplete and targetView for each call.
    /// </summary>
    [Serializable]
    public class TransitionParameters
    {
        public Vector3 startVal;
        public Vector3 endVal;

        public TransitionController.TransitionType transitionType;
        public Action<UIView> onComplete;
        public UIView targetView;
    }
}
