/*
 * Holds a passer-by's role data and state, places it at a start position with a random walk speed,
 * and picks the ordering path or the passing path from that state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public sealed class Passerby : MonoBehaviour
    {
        public Image img_icon;

        public RoleData data;
        public PasserbyState state;
        private bool isRight = false;
        private Sequence seq = null;

        private float speed = 100f;

        public GameManager gm => GameManager.instance;
        public Screen_MilkTeaShop shop => Screen_MilkTeaShop.instance;

        public Passerby SetUp(RoleData data, PasserbyState state, bool isRight, Vector3 pos)
        {
            this.data = data;
            this.state = state;
            this.isRight = isRight;

            transform.position = pos;
            // Random.Range with int arguments excludes the upper bound, so the factor is 2 to 7
            // and speed is 40 to 140.
            speed = UnityEngine.Random.Range(2, 8) * 20;
            // Any earlier sequence is finished before its reference is dropped.
            seq?.Complete();
            seq = null;
            if (state == PasserbyState.Ordering)
            {
                GoToOrder();
            }
            else
            {
                GoToPasserby();
            }

            return this;
        }

        public Passerby RefreshView()
        {
            img_icon.sprite = gm.GetRoleIcon(data.id);
            return this;
        }

        private void GoToOrder()
        {

        }

        private void GoToPasserby()
        {

        }
    }
}
