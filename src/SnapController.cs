/*
 * Makes a vertical ScrollRect snap to one child item. When a drag ends, the content's position
 * picks the nearest child, a DOTween animation moves the content there, and OnItemSelected reports
 * the index once it arrives. The content must carry a VerticalLayoutGroup of children. Snap
 * positions come from the first child's height, so items are treated as equally tall.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

[RequireComponent(typeof(ScrollRect))]
public class SnapController : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {

	public System.Action<int> OnItemSelected;

	private ScrollRect scroller;

	private VerticalLayoutGroup layoutGroup;

    Tweener _snapTween;
    bool _isInit = false;

    void Awake()
    {
        Init();
    }

    public void Init() {
        if (!_isInit) {
            _isInit = true;
			scroller = GetComponent<ScrollRect>();
			// Unrestricted movement with zero deceleration stops the list where the finger leaves
			// it, so the snap tween alone decides where it comes to rest.
			scroller.movementType = ScrollRect.MovementType.Unrestricted;
			scroller.decelerationRate = 0;
			if (scroller.content == null) {
				Debug.LogError("scrollRect content is null : " + gameObject.name);
				return;
			}
			layoutGroup = scroller.content.GetComponent<VerticalLayoutGroup>();
			if (layoutGroup == null) {
				Debug.LogError("content do not have a VerticalLayoutGroup Component: " + gameObject.name);
			}
		}
	}

	public void refreshContentHeight() {
		// Calling Init first lets this run before Awake has run on this object; the flag turns
		// repeat calls into no-ops.
		Init();
		float height = 0;
		var content = scroller.content;
		if (content != null) {
			for (int i = 0; i < content.childCount; ++i) {
				var item = content.GetChild(i);
				height += item.GetComponent<RectTransform>().rect.height;
			}
			content.sizeDelta = new Vector2(content.sizeDelta.x, height);
			Debug.Log("set content size delta: " + content.sizeDelta + " child cnt: " + content.childCount);
		}
		
	}

	public void snapToItems(int i) {
		var content = scroller.content;
		if (content != null) {
			if (i >= content.childCount || i < 0 || content.childCount == 0) {
				return;
			}
			// The target offset is index times the first child's height; for example, item 2 with
			// 100-unit rows moves the content to y = 200.
			var height = i * content.GetChild(0).GetComponent<RectTransform>().rect.height;
            _snapTween = content.DOAnchorPosY(Mathf.Abs(height), .4f)
                .OnComplete(() =>{
                    if (OnItemSelected != null) {
                        OnItemSelected(i);
                    }
                });
		}
	}

	public int findClosestItemIndex(float y) {
		var content = scroller.content;
		if (content.childCount == 0) {
			return -1;
		}
		if (y < 0) {
			return 0;
		}
		var closestIdx = -1;
		var closestDist = float.MaxValue;
		// Distance is measured relative to the first child. With rows at y = -50 and -150, content
		// at y = 100 gives 100 - 150 + 50 = 0 for index 1, so index 1 wins.
		var height = content.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y;
		for (int i = 0; i < content.childCount; ++i) {
			var item = content.GetChild(i);
			var itemRT = item.GetComponent<RectTransform>();
			if (Mathf.Abs(y + itemRT.anchoredPosition.y - height) < closestDist) {
				closestDist = Mathf.Abs(y + itemRT.anchoredPosition.y - height);
				closestIdx = i;
			}
		}
		return closestIdx;
	}


	#region override

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stops a running snap so it does not fight the user's drag.
        _snapTween.Kill();
    }
    public void OnEndDrag(PointerEventData eventData)
    {
		var content = scroller.content;
		var currentHeight = content.anchoredPosition.y;
		var idx = findClosestItemIndex(content.anchoredPosition.y);

        Debug.Log("OnEndDrag: scrolled to " + currentHeight + ", snap to : " + idx);

        snapToItems(idx);
    }
    public void OnDrag(PointerEventData eventData)
    {
    }

	#endregion

}
