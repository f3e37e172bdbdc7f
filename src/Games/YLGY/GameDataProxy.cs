/*
 * Wraps a GameData and is the one place that changes energy, money and lottery counts, raising a
 * change event after each change. The two timestamp properties keep a parsed DateTime and also
 * write an invariant-culture string back into the data. The constructor parses those strings and
 * builds the shop and match proxies over the same sub-objects, so changes made through them land
 * in this data. When energy drops from full to below full, the recovery countdown starts from an
 * online time fetched through Mgr_Schedule.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace EvlaLio.Games.YLGY
{
    public class GameDataProxy
    {
        public GameData data { get; set; }
        public bool isSpeedUpButtonPressed { get; set; }
        public readonly MilkTeaShopProxy shop;
        public readonly MatchGameProxy match;
        /// <summary>
        /// These are static, so the limit and the recovery interval are shared by every instance.
        /// </summary>
        public static int maxEnergy = 30;
        public static int energyReciveMinute = 1;

        TimeSpan m_energyRecoverLeftTime;
        DateTime m_gameTime;
        DateTime m_lastRecoverEnergyTime;

        /// <summary>
        /// Uses &gt;=, so energy above maxEnergy still counts as full.
        /// </summary>
        public bool isEnergyFull => data.energy >= maxEnergy;
        public TimeSpan energyReciveLeftTime => m_energyRecoverLeftTime;

        public DateTime gameTime
        {
            get => m_gameTime;
            set
            {
                m_gameTime = value;
                // Written in the invariant culture so the constructor can parse it back with the
                // same culture.
                data.gameTime = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public DateTime lastRecoverEnergyTime
        {
            get => m_lastRecoverEnergyTime;
            set
            {
                m_lastRecoverEnergyTime = value;
                data.lastRecoverEnergyTime = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public event Action evt_onEnergyChanged;
        public event Action evt_onMoneyChanged;
        public event Action evt_onLotteryChanged;

        public GameDataProxy(GameData data)
        {
            this.data = data;
            // A null or empty string gives default(DateTime), that is DateTime.MinValue.
            m_gameTime = string.IsNullOrEmpty(data.gameTime) ? default : Convert.ToDateTime(data.gameTime, CultureInfo.InvariantCulture);
            m_lastRecoverEnergyTime =
                string.IsNullOrEmpty(data.lastRecoverEnergyTime) ? default : Convert.ToDateTime(data.lastRecoverEnergyTime, CultureInfo.InvariantCulture);
            
            this.shop = new MilkTeaShopProxy(data.shop);
            this.match = new MatchGameProxy(data.match);
        }

        /// <summary>
        /// 正数为增加,负数为减少
        /// </summary>
        /// <param name="delta"></param>
        public void ChangeEnergy(int delta)
        {
            // Fullness is captured before the change so the timer starts only on the change from
            // full to not full. Example: 30 energy with delta -5 goes to 25 and starts it; 20 with
            // delta -5 does not restart it. No clamping happens here, so energy can go above
            // maxEnergy.
            var isCacheEnergyFull = isEnergyFull;
            data.energy += delta;
            evt_onEnergyChanged?.Invoke();

            if (isCacheEnergyFull && !isEnergyFull)
            {
                // The callback stamps lastRecoverEnergyTime with the time it receives and resets
                // the left time to energyReciveMinute minutes.
                Mgr_Schedule.GetOnlineNow((isSuccess, now) =>
                {
                    this.lastRecoverEnergyTime = now;
                    //启动计时器
                    SetEnergyReciveLeftTime(TimeSpan.FromMinutes(GameDataProxy.energyReciveMinute));
                });
            }
        }

        /// <summary>
        /// 能量充足且结算完毕
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool TryUseEnergy(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("delta 不能小于0");
            }

            // Equal energy succeeds and leaves 0. A shortfall returns false without changing
            // anything.
            if (data.energy < count)
            {
                return false;
            }

            ChangeEnergy(-count);
            return true;
        }

        public void ChangeMoney(long delta)
        {
            data.money += delta;
            evt_onMoneyChanged?.Invoke();
        }

        public void ChangeLottery(long delta)
        {
            data.lottery += delta;
            evt_onLotteryChanged?.Invoke();
        }

        /// <summary>
        /// The int overloads widen to long and forward the call, so the event fires once.
        /// </summary>
        public void ChangeMoney(int delta)
        {
            ChangeMoney((long)delta);
        }

        public void ChangeLottery(int delta)
        {
            ChangeLottery((long)delta);
        }

        public bool TryUseMoney(int count)
        {
            if (count < 0)
            {
                throw new ArgumentException($"消耗数量不能小于0, count{count}");
            }

            // Example: with 100 money, a count of 100 succeeds and leaves 0, while 101 returns
            // false.
            if (data.money < count)
            {
                //手上的钱不够消耗, 返回失败
                return false;
            }

            ChangeMoney(-count);

            return true;
        }

        public bool TryUseLottery(int count)
        {
            if (count < 0)
            {
                throw new ArgumentException($"消耗数量不能小于0, count{count}");
            }

            if (data.lottery < count)
            {
                return false;
            }

            ChangeLottery(-count);

            return true;
        }

        /// <summary>
        /// Only stores the value; this class does nothing else with it.
        /// </summary>
        public void SetEnergyReciveLeftTime(TimeSpan leftTime)
        {
            m_energyRecoverLeftTime = leftTime;
        }
    }
}
