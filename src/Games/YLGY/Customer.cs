/*
 * Moves a customer along the X axis with DOTween tweens that only advance through OnUpdata. One
 * move goes to the order point and then adds the customer to the order queue; the other walks off
 * screen and returns the customer to the pool. Each move kills the previous tween first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace EvlaLio.Games.YLGY
{
    public sealed class Customer : RoleBase
    {
        public Image img_icon;

        public RolesCtrl rolesCtrl => shop.rolesCtrl;
        public RoleData roleData { get; set; }
        public OrderData orderData { get; set; }
        public Tween twn { get; set; }

        public Customer SetUp(RoleData data)
        {
            roleData = data;
            img_icon.sprite = gm.GetRoleIcon(roleData.id);
            return this;
        }

        public Customer RefreshView()
        {
            img_icon.sprite = gm.GetRoleIcon(orderData.role.id);
            return this;
        }

        public void OnUpdata(GameFrameInfo info)
        {
            // Passes the real, unscaled frame time as both delta arguments; when no tween exists,
            // nothing happens.
            twn?.ManualUpdate(info.realDeltaTime, info.realDeltaTime);
        }

        public void GotoOrder()
        {
            // Kill(false) stops the running walk without firing its OnComplete, so an interrupted
            // walk never queues or despawns the customer.
            twn?.Kill(false);
            Transform tr_target = rolesCtrl.tr_order;
            twn = DOTween.Sequence().Append(MoveToTarget_X(tr_target))
                                    .SetUpdate(UpdateType.Manual)
                                    .OnComplete(() =>
                                    {
                                        shop.ordersCtrl.AddCustomerToOrderQueue(this);
                                    });
        }

        public void Passerby()
        {
            twn?.Kill(false);
            Transform tr_target;
            // A positive local x leaves by the left exit; zero or negative leaves by the right
            // one.
            if (transform.localPosition.x > 0)
            {
                tr_target = rolesCtrl.tr_leftLeave;
            }
            else
            {
                tr_target = rolesCtrl.tr_rigthLeave;
            }
            twn = MoveToTarget_X(tr_target)
                .SetUpdate(UpdateType.Manual)
                .OnComplete(() =>
                {
                    rolesCtrl.DespawnRole(this);
                });
        }
    }
}
