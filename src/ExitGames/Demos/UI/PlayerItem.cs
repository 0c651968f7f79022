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
            StartCoroutine(scaleC(0, 1, false));
        }

        public void AnimateRemoveItem()
        {
            StartCoroutine(scaleC(1, 0, true));
        }

        private IEnumerator scaleC(float from, float to, bool destroy)
        {
            for (float time = 0; time < AnimationTime; time += Time.deltaTime)
            {
                transform.localScale = Vector3.one * (from + (to - from) * time / AnimationTime);
                yield return null;
            }

            transform.localScale = Vector3.one * to;
            if (destroy)
            {
                Destroy(gameObject);
            }
        }

        [SerializeField]
        private Text _nameText;

        private const float AnimationTime = .25f;
    }
}
