/*
 * Sizes an Image or RawImage to its sprite or texture pixel size, then uniformly scales it to fit
 * inside or cover its parent RectTransform, centred. On enable it repeats native-size-then-fit for
 * up to three passes separated by Task.Yield. Any earlier run is cancelled, and disabling also
 * cancels the loop.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
namespace EvlaLio
{
    [RequireComponent(typeof(RectTransform))]
    public partial class ImageScaler : MonoBehaviour
    {
        public Image image { get; set; }
        public RawImage rawImage { get; set; }

        public FitMode fitMode = FitMode.Shrink;
        public bool isFitOnEnable = true;
        private CancellationTokenSource m_cts;

        private async void OnEnable()
        {
            // Each enable gets a fresh token; a loop still waiting from an earlier enable sees its
            // token cancelled and returns.
            m_cts?.Cancel();
            m_cts = new CancellationTokenSource();
            var token = m_cts.Token;
            if (isFitOnEnable)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (token.IsCancellationRequested) return;
                    SetNativeSize();
                    Fit();
                    await Task.Yield();
                }
            }
        }
        private void OnDisable()
        {
            m_cts?.Cancel();
        }
        public ImageScaler SetNativeSize()
        {
            // An Image takes precedence: when one exists, the RawImage is never checked, even if
            // the Image has no sprite.
            image = GetComponent<Image>();
            if (image != null)
            {
                if (image.sprite == null)
                {
                    return this;
                }
                var rect = image.sprite.rect;
                (transform as RectTransform).sizeDelta = new Vector2(rect.width, rect.height);
                return this;
            }

            rawImage = GetComponent<RawImage>();
            if (rawImage != null)
            {
                if (rawImage.texture == null)
                {
                    return this;
                }
                var texSize = new Vector2(rawImage.texture.width, rawImage.texture.height);
                (transform as RectTransform).sizeDelta = texSize;
                return this;
            }
            return this;
        }


        public ImageScaler Fit(FitMode? fitModeOverride = null)
        {
            // The override applies to this call only; the serialized fitMode is left as it is.
            var matchMode = fitModeOverride ?? fitMode;
            if (matchMode == FitMode.None) //不进行缩放
            {
                return this;
            }

            //容器
            var container = transform.parent as RectTransform;
            //自身
            var selfRect = transform as RectTransform;
            if (container == null) return this;


            //设置自身锚点到中心
            var posCenter = new Vector2(0.5f, 0.5f);
            // Centred anchors and pivot with zero position make the scale below grow or shrink the
            // image about the container's centre.
            selfRect.anchorMin = posCenter;
            selfRect.anchorMax = posCenter;
            selfRect.pivot = posCenter;
            selfRect.anchoredPosition = Vector2.zero;


            //计算尺寸
            var size_self = new Vector2(selfRect.rect.width, selfRect.rect.height);
            var size_container = new Vector2(container.rect.width, container.rect.height);
            //防止尺寸为0
            if (size_self.x * size_self.y * size_container.x * size_container.y == 0)
            {
                return this;
            }

            float rate = 1;
            switch (matchMode)
            {
                case FitMode.Shrink:
                    rate = GetRate_Shrink(size_container, size_self);
                    break;
                case FitMode.Extend:
                    rate = GetRate_Extend(size_container, size_self);
                    break;
                default:
                    Debug.LogError($"改模式功能未实现 {matchMode}");
                    break;
            }
            // Scale changes rather than size, so the native size set earlier stays intact.
            selfRect.localScale = Vector3.one * rate;
            return this;
        }
    }

    public partial class ImageScaler
    {
        /// <summary>
        /// Smaller ratio means both sides fit. Example: container 400x300 and image 800x400 give
        /// ratios 0.5 and 0.75, so rate 0.5 yields 400x200.
        /// </summary>
        private static float GetRate_Shrink(Vector2 size_parent, Vector2 size_child) => Mathf.Min(size_parent.x / size_child.x, size_parent.y / size_child.y);
        /// <summary>
        /// Larger ratio means both sides cover; the same example gives 0.75, so 600x300 overflows
        /// the width.
        /// </summary>
        private static float GetRate_Extend(Vector2 size_parent, Vector2 size_child) => Mathf.Max(size_parent.x / size_child.x, size_parent.y / size_child.y);
    }

    public partial class ImageScaler
    {
        public enum FitMode
        {
            /// <summary>
            /// 不缩放
            /// </summary>
            None,
            /// <summary>
            /// 适应--完全显示容器，不超出
            /// </summary>
            Shrink,
            /// <summary>
            /// 延展--完全覆盖容器，超出部分隐藏
            /// </summary>
            Extend
        }
    }
}
