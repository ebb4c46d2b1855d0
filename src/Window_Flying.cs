using BDFramework.UFlux;
using BDFramework.UI;
using DG.Tweening;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// Tips layer: each tip FlyingComponent spawns is moved up over this window, then given back
    /// to FlyingComponent's pool.
    /// </summary>
    [UI((int)WinEnum.Win_Flying, "Windows/UFlux/Flying/Window_Flying")]
    public class Window_Flying : AWindow
    {
        public Window_Flying(string path) : base(path)
        {
        }

        [UIMessage((int)WinMsg.Tips)]
        private void ShowTips(UIMessageData data)
        {
            Fly(data.GetData<GameObject>());
        }

        [UIMessage((int)WinMsg.FlyingText4Center2Top)]
        private void ShowCenter2Top(UIMessageData data)
        {
            Fly(data.GetData<GameObject>());
        }

        private void Fly(GameObject flying)
        {
            // The login screen does not show this layer, so a tip opens it.
            if (!IsOpen)
            {
                UIManager.Inst.ShowWindow(WinEnum.Win_Flying, true, UILayer.Top);
            }
            flying.transform.SetParent(Transform, false);
            flying.transform.localPosition = Vector3.zero;
            flying.transform.DOLocalMove(new Vector3(0, 300, 0), 1.5f)
                .OnComplete(() => FlyingComponent.Instance.center2TopPool.Despawn(flying));
        }
    }
}
