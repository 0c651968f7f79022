using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ExitGames.Demos.UI
{
    /// <summary>
    /// One player's row in the room list, scaled in when added and out when removed.
    /// </summary>
    public class PlayerItem : MonoBehaviour
    {
        public void RefreshData(PhotonPlayer player)
        {
            _nameText.text = player.NickName;
        }

        public void AnimateRevealItem()
        {
            StartCoroutine(scaleC(1));
        }

        public void AnimateRemoveItem()
        {
            StartCoroutine(scaleC(0));
        }

        // Scales from the other end to the given scale; an item scaled out is destroyed.
        private IEnumerator scaleC(float scale)
        {
            for (float time = 0; time < AnimationTime; time += Time.deltaTime)
            {
                transform.localScale = Vector3.one * System.Math.Abs(1 - scale - time / AnimationTime);
                yield return null;
            }

            transform.localScale = Vector3.one * scale;
            if (scale == 0)
            {
                Destroy(gameObject);
            }
        }

        [SerializeField]
        private Text _nameText;

        private const float AnimationTime = .25f;
    }
}
