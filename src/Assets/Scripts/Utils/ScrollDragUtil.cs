/*
 * Acts as a ScrollRect that behaves in one of two ways, chosen by Constants.planet_index. From
 * index 5 up, a drag rotates the "Panel/Item" transform about z within ±highAngle, and on release
 * a tilt between lowAngle and highAngle snaps back to lowAngle. Below 5, normal scrolling is kept,
 * but content x is held within ±extraWidth. OnBeginDrag sets the two angle limits from the planet
 * and the screen aspect, and OnDrag and OnEndDrag read them.
 */
using Assets.Scripts.define;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    public class ScrollDragUtil : ScrollRect
    {
        private Transform rotateItem;
        private Transform tmpItem;
        private float extraWidth;
        private float lowAngle;
        private float highAngle;

        protected override void Awake()
        {
            lowAngle = 24.5f;
            highAngle = 26.4f;
            rotateItem = transform.Find("Panel/Item");
            tmpItem = transform.Find("Panel/tmpItem");

            // extraWidth is half the gap between a 2315-wide design and the screen width scaled to
            // BASE_HEIGHT, minus 10; e.g. 1920x1080 gives (2315-1920)/2-10 = 187.5.
            int designWidth = 2315;
            float width = Screen.width * Constants.BASE_HEIGHT / Screen.height;
            this.extraWidth = (designWidth - width) / 2;
            this.extraWidth = this.extraWidth - 10;
            base.Awake();
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            // Planets 5 and 6 choose limits by aspect ratio; any other index passes to
            // base.OnBeginDrag, so indexes above 6 keep the limits set in Awake.
            if (Constants.planet_index == 5)
            {
                // 宽高比小于1.5,如果是老iphone设备
                if ((Screen.width * 1f / Screen.height) < 1.5)
                {
                    lowAngle = 26.4f;
                    highAngle = 27.3f;
                }
                else
                {
                    lowAngle = 24.5f;
                    highAngle = 26.4f;
                }
            }
            else if (Constants.planet_index == 6)
            {
                // 宽高比小于1.5,如果是老iphone设备
                if ((Screen.width * 1f / Screen.height) < 1.5)
                {
                    lowAngle = 30f;
                    highAngle = 31f;
                }
                else
                {
                    lowAngle = 28f;
                    highAngle = 30f;
                }
            }
            else
                base.OnBeginDrag(eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (Constants.planet_index >= 5)
            {
                // eulerAngles.z runs from 0 to 360, so a negative tilt shows up near 360 and the
                // second branch mirrors the first. E.g. with limits 24.5 and 26.4, a release at 25
                // tweens to 24.5 over 0.3 s, and one at 335 tweens to 335.5.
                var angle = rotateItem.localRotation.eulerAngles.z;
                if (angle < highAngle && angle > lowAngle)
                {
                    rotateItem.DOLocalRotate(new Vector3(0, 0, lowAngle), 0.3f);
                }
                else if (angle > 360 - highAngle && angle < 360 - lowAngle)
                {
                    rotateItem.DOLocalRotate(new Vector3(0, 0, 360 - lowAngle), 0.3f);
                }
            }
            else
                base.OnEndDrag(eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            // On screens over 2400 px wide with an aspect above 1.5, drags are ignored below
            // planet 5.
            if (Screen.width > 2400 && (Screen.width * 1f / Screen.height) > 1.5 && Constants.planet_index < 5)
            {
                return;
            }
            if (Constants.planet_index >= 5)
            {
                // Once the item is at or past ±highAngle, further drags do nothing until the
                // release snap.
                if (rotateItem.localRotation.eulerAngles.z >= highAngle && rotateItem.localRotation.eulerAngles.z <= 360 - highAngle)
                {
                    return;
                }
                // Each event rotates by the drag distance over 180 degrees, and a leftward drag
                // increases z; e.g. a delta of (-90, 0) adds 0.5°.
                var direction = eventData.delta.x < 0 ? 1 : -1;
                // The step is first tried on tmpItem, and applied to the real item only if the
                // result stays within ±highAngle.
                tmpItem.localRotation = rotateItem.localRotation;
                tmpItem.Rotate(Vector3.forward * eventData.delta.magnitude / 180 * direction);
                if (tmpItem.localRotation.eulerAngles.z < highAngle || tmpItem.localRotation.eulerAngles.z > 360 - highAngle)
                {
                    rotateItem.Rotate(Vector3.forward * eventData.delta.magnitude / 180 * direction);
                }
            }
            else
            {
                var posX = content.localPosition.x;
                // For a rightward step of 50 px or more, content is first moved back by delta.x
                // minus 50; e.g. delta.x 80 moves it 30 px left.
                if (eventData.delta.x >= 50)
                    content.localPosition = new Vector3(posX - eventData.delta.x + 50, content.localPosition.y, content.localPosition.z);
                // posX is read before that adjustment; inside ±extraWidth the base scroll runs,
                // and otherwise x is clamped to extraWidth with posX's sign.
                if (Mathf.Abs(posX) < extraWidth)
                {
                    base.OnDrag(eventData);
                    return;
                }
                //化为0则返回
                if (Mathf.Abs(posX) < 0.0001f)
                    return;
                content.localPosition = new Vector3(extraWidth * posX / Mathf.Abs(posX), content.localPosition.y, content.localPosition.z);
            }
        }
    }
}
