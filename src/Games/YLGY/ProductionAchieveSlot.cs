/*
 * Shows one production's achievement progress from a ProductionProxy and lets the player claim the
 * reward. SetUp fills the production drawer, progress bar, texts and button state from the proxy,
 * and wires the claim and test-add buttons. Claiming adds one to data.achive and calls
 * ChangeLottery(1).
 */
using UnityEngine;
using UnityEngine.UI;


namespace EvlaLio.Games.YLGY
{
    /// <summary>
    /// 制茶成就Slot
    /// </summary>
    public class ProductionAchieveSlot : MonoBehaviour
    {
        /// <summary>
        /// 特产Drawer
        /// </summary>
        public ProductionDrawSlot drawer_production;
        /// <summary>
        /// 成就达成GO
        /// </summary>
        public GameObject go_achieve;
        /// <summary>
        /// 成就未达成go
        /// </summary>
        public GameObject go_unachieve;
        /// <summary>
        /// 进度条
        /// </summary>
        public Slider sld_progress;
        /// <summary>
        /// 描述
        /// </summary>
        public Text text_des;
        /// <summary>
        /// 进度文本
        /// </summary>
        public Text text_progress;
        /// <summary>
        /// 奖励文本
        /// </summary>
        public Text text_rewardCount;
        /// <summary>
        /// 领取按钮
        /// </summary>
        public UIButton btn_get;


        /// <summary>
        /// TestAdd按钮
        /// </summary>
        public UIButton btn_testAdd;

        /// <summary>
        /// 代理
        /// </summary>
        public ProductionProxy proxy { get; set; }

        public ProductionAchieveSlot SetUp(ProductionProxy proxy)
        {
            this.proxy = proxy;
            drawer_production.SetUp(proxy);
            btn_get.onClick = Achieve;
            // The claim button and both achieved/unachieved objects follow isCanAchieve, so
            // exactly one of the two objects is active.
            btn_get.isInteractable = proxy.isCanAchieve;
            go_achieve.SetActive(proxy.isCanAchieve);
            go_unachieve.SetActive(!proxy.isCanAchieve);
            // The float cast avoids integer division; for example, 7 orders of 10 gives 0.7.
            sld_progress.normalizedValue = (float)proxy.data.orderCount / proxy.achieveRequest;
            text_progress.text = string.Format("{0}/{1}", proxy.data.orderCount, proxy.achieveRequest);
            text_rewardCount.text = string.Format("x{0}", proxy.achieveReward);
            text_des.text = string.Format("制作{0}{1}次可领取奖励", proxy.setting.name, proxy.achieveRequest);

            btn_testAdd.onClick = TestAdd;
            return this;
        }


        /// <summary>
        /// 领取成就
        /// </summary>
        void Achieve()
        {
            // Checked again at click time because the button state is only set in SetUp.
            if (!proxy.isCanAchieve)
            {
                Debug.LogError("成就未达成,不能领取");
                return;
            }
            // Increments the claimed counter, then grants one through ChangeLottery(1).
            proxy.data.achive += 1;




            GameManager.instance.proxy.ChangeLottery(1);
        }


        void TestAdd()
        {
            // Wired to btn_testAdd in SetUp; adds 10 order counts through the proxy.
            proxy.AddOrderCount(10);
        }
    }
}
