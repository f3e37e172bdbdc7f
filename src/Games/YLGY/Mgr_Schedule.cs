/*
 * Runs the game clock, energy regeneration, the speed-up gauge and registered per-frame updaters.
 * Each Update advances gm.proxy.gameTime by the frame delta times 120, six times more while
 * speeding up, and packs the step into a GameFrameInfo. It then updates energy with the plain
 * frame delta, decides the next frame's speed-up state and passes the info to every updater.
 * Energy and offline rewards use server time from GetOnlineNow, an HTTP request whose result
 * reaches callbacks through a shared static event. CalculateOffline and RequestRecoverEnergy skip
 * while m_isRequsting is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace EvlaLio.Games.YLGY
{
    [Serializable]
    public class Mgr_Schedule : MgrBase
    {
        #region 字段 + 属性
        /// <summary>
        /// Endpoint comes from the TIME_SERVER_URL environment variable, with a built-in fallback.
        /// </summary>
        private static string url = Environment.GetEnvironmentVariable("TIME_SERVER_URL") ?? "https://time.example/index.php/app/user/getNcdConf";
        private List<Action<GameFrameInfo>> updaters = new List<Action<GameFrameInfo>>();
        /// <summary>
        /// The gauge runs from 0 to 1: filling from empty takes 2000 real seconds at 0.0005 per
        /// second, and holding the button drains a full gauge in about 50 seconds at 0.02 per
        /// second.
        /// </summary>
        private float m_speedFillAddRate = 0.0005f;
        private float m_speedFillSubRate = 0.02f;
        /// <summary>
        /// 120 game seconds per real second, so one real minute equals two game hours.
        /// </summary>
        private float m_timeScale = 120;
        private GameFrameInfo m_gameFrameInfo;
        /// <summary>
        /// Every pending caller's callback is combined here; the first request to finish invokes
        /// them all and clears the list.
        /// </summary>
        private static Action<bool, DateTime> OnGetOnlineTime;
        private bool m_isRequsting;
        private bool m_isSpeedUp;
        public float gameTimeScale { get { return m_timeScale; } }
        public float speedUpScale { get { return 6; } }
        public GameFrameInfo gameFrameInfo { get { return m_gameFrameInfo; } }
        public DateTime gamingTime { get { return gm.proxy.gameTime; } }

        public int h
        {
            get { return gamingTime.Hour; }
        }

        public int m
        {
            get { return gamingTime.Minute; }
        }

        public DateTime onlineTime { get; set; }

        #endregion

        #region 消息函数 + 方法
        public override void Init()
        {
        }

        /// <summary>
        /// 根据在线时间计算离线收益
        /// </summary>
        public void CalculateOffline()
        {
            if (m_isRequsting)
                return;
            m_isRequsting = true;
            GetOnlineNow((isSuccess, now) =>
            {
                m_isRequsting = false;
                if (!isSuccess)
                {
                    return;
                }

                // Offline energy is whole elapsed intervals since the last recovery, clamped to
                // the space left below maxEnergy and never negative; leftover minutes are dropped
                // because the timer restarts at a full interval.
                var dis = now - gm.proxy.lastRecoverEnergyTime;
                int num = (int) dis.TotalMinutes /
                          GameDataProxy.energyReciveMinute;
                num = Mathf.Clamp(num, 0, Mathf.Max(0, (GameDataProxy.maxEnergy - gm.proxy.data.energy)));
                Debug.Log(
                    $"离线收益:{num} ;| 离线时间:{gm.proxy.lastRecoverEnergyTime}|当前时间:{now} |相差分钟数:{(now - gm.proxy.lastRecoverEnergyTime).TotalMinutes}");
                gm.proxy.lastRecoverEnergyTime = now;
                gm.proxy.SetEnergyReciveLeftTime(TimeSpan.FromMinutes(GameDataProxy.energyReciveMinute));
                gm.proxy.ChangeEnergy(num);
                // The gauge also gains 0.0005 per offline second, so one hour offline adds 1.8,
                // which the clamp cuts to 1.
                gm.proxy.data.speedUpFill = Mathf.Clamp01(gm.proxy.data.speedUpFill + (float)dis.TotalSeconds * m_speedFillAddRate);
                m_isRequsting = false;
            });
        }

        public override void Update()
        {
            //1.设置时间
            var unScaledDeltaTime = Time.deltaTime;
            // unScaledDeltaTime holds the frame delta before the speed-up factor; realDeltaTime
            // includes it.
            var realDeltaTime = Time.deltaTime * (m_isSpeedUp ? speedUpScale : 1f);

            // A 0.02 s frame advances the game clock 2.4 s normally and 14.4 s while speeding up.
            var gameDeltaTime = realDeltaTime * gameTimeScale;
            var lastGameTime = gm.proxy.gameTime;
            gm.proxy.gameTime += TimeSpan.FromSeconds(gameDeltaTime);
            var curGameTime = gm.proxy.gameTime;

            m_gameFrameInfo = new GameFrameInfo()
                { unScaledDeltaTime = unScaledDeltaTime, realDeltaTime = realDeltaTime, gameDeltaTime = gameDeltaTime, lastGameTime =  lastGameTime, curGameTime =  curGameTime};

            // Energy uses the frame delta without the speed-up factor or game scale, so speeding
            // up never shortens regeneration.
            UpdateEnergyRecover(Time.deltaTime);
            // The speed-up state decided here only affects the next frame, since this frame's time
            // has already advanced.
            UpdateSpeedUp(m_gameFrameInfo);
            // Looping over a copy lets updaters register or unregister others during the call
            // without breaking iteration.
            updaters.ToList().ForEach(updater =>
            {
                if (updater != null)
                {
                    updater.Invoke(m_gameFrameInfo);
                    return;
                }

                updaters.Remove(updater);
            });
        }

        private void UpdateSpeedUp(GameFrameInfo info)
        {
            // The gauge fills every frame, even while it drains, so a held button costs 0.0195 per
            // second overall.
            gm.proxy.data.speedUpFill += info.unScaledDeltaTime * m_speedFillAddRate;
            // Outside order hours (game 8:00 to 22:59) with no pending orders, speed-up runs
            // without the button and without draining the gauge.
            if (!info.isOrderTime  && ScreenBase<Screen_MilkTeaShop>.instance.ordersCtrl.isOrderEmpty)
            {
                m_isSpeedUp = true;
            }
            else if (gm.proxy.isSpeedUpButtonPressed)
            {
                // Drains only while at least one frame's cost remains; otherwise speed-up stops
                // and the refill screen pops unless it is already showing.
                if (gm.proxy.data.speedUpFill > info.unScaledDeltaTime * m_speedFillSubRate)
                {
                    m_isSpeedUp = true;
                    gm.proxy.data.speedUpFill -= info.unScaledDeltaTime * m_speedFillSubRate;
                }
                else
                {
                    m_isSpeedUp = false;
                    if (ScreenBase<Screen_SpeedUpFillAdd>.instance == null||!ScreenBase<Screen_SpeedUpFillAdd>.instance.isShow)
                    {
                        gm.mgr_ui.Pop<Screen_SpeedUpFillAdd>();
                    }
                }
            }
            else
            {
                m_isSpeedUp = false;
            }
            // Keeps the gauge inside 0 to 1 after the additions and subtractions above.
            gm.proxy.data.speedUpFill = Mathf.Clamp01(gm.proxy.data.speedUpFill);
        }

        /// <summary>
        /// Null is ignored; the same delegate may be added twice and is then called twice per
        /// frame, and each Unregister removes one copy.
        /// </summary>
        public void RegisterUpdater(Action<GameFrameInfo> updater)
        {
            if (updater == null)
            {
                return;
            }

            updaters.Add(updater);
        }

        public void UnregisterUpdater(Action<GameFrameInfo> updater)
        {
            updaters.Remove(updater);
        }

        /// <summary>
        /// 粗略估计
        /// </summary>
        public void RestEnergyTime()
        {
            // Unlike the other requests this sets the flag without checking it, and on success it
            // restarts the timer from server time without granting energy.
            m_isRequsting = true;
            GetOnlineNow((isSuccess, now) =>
            {
                m_isRequsting = false;
                if (!isSuccess)
                {
                    return;
                }

                gm.proxy.lastRecoverEnergyTime = now;
                //第一次进游戏不算离线收益
                gm.proxy.SetEnergyReciveLeftTime(TimeSpan.FromMinutes(GameDataProxy.energyReciveMinute));
                m_isRequsting = false;
                    Debug.Log("第一次进入游戏 ,无离线收益");
            });
        }

        /// <summary>
        /// When energy is full the timer stays at a full interval and the last recovery time moves
        /// forward with real time, so no backlog builds up. Otherwise it counts down and, at zero,
        /// asks the server; each frame during the request RequestRecoverEnergy returns early.
        /// </summary>
        private void UpdateEnergyRecover(float delta)
        {
            if (gm.proxy.isEnergyFull)
            {
                gm.proxy.SetEnergyReciveLeftTime(TimeSpan.FromMinutes(GameDataProxy.energyReciveMinute));
                gm.proxy.lastRecoverEnergyTime += TimeSpan.FromSeconds(delta);
                return;
            }

            if (gm.proxy.energyReciveLeftTime.TotalMilliseconds > 0)
            {
                gm.proxy.SetEnergyReciveLeftTime(gm.proxy.energyReciveLeftTime - TimeSpan.FromSeconds(delta));
                return;
            }

            RequestRecoverEnergy();
        }

        private void RequestRecoverEnergy()
        {
            if (m_isRequsting)
                return;
            m_isRequsting = true;
            GetOnlineNow((isSuccess, now) =>
            {
                m_isRequsting = false;
                if (!isSuccess)
                {
                    return;
                }

                if (gm.proxy.isEnergyFull)
                {
                    gm.proxy.lastRecoverEnergyTime = now;
                    return;
                }

                // left is the interval minus server time elapsed since the last recovery: at or
                // below zero one energy is granted and the timer restarts; otherwise the local
                // countdown is reset to the remaining span.
                var dT = now - gm.proxy.lastRecoverEnergyTime;
                var left = TimeSpan.FromMinutes(GameDataProxy.energyReciveMinute) - dT;
                if (left.TotalSeconds <= 0)
                {
                    gm.proxy.lastRecoverEnergyTime = now;
                    gm.proxy.ChangeEnergy(1);
                    gm.proxy.SetEnergyReciveLeftTime(TimeSpan.FromMinutes(GameDataProxy.energyReciveMinute));
                    Debug.Log("回复一点体力");
                    return;
                }
                gm.proxy.SetEnergyReciveLeftTime(left);
            });
        }

        public static void GetOnlineNow(Action<bool, DateTime> suceess)
        {
            Debug.Log("发起网络时间请求");
            try
            {
                // Subscribing before sending lets overlapping calls share whichever response
                // completes first.
                OnGetOnlineTime += suceess;
                var www = UnityWebRequest.Get(url);
                www.SendWebRequest().completed+=(_) =>
                {
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError(www.error);
                        OnGetOnlineTime?.Invoke(false, default(DateTime));
                        OnGetOnlineTime = null;
                        return;
                    }

                    DateTime dt;
                    try
                    {
                        // Expects data.NCD_TIMESTAMP as a string of Unix seconds and
                        // data.NCD_ADV_STATE as an integer; a missing field or bad JSON throws and
                        // is reported as failure.
                        var jo = JsonConvert.DeserializeObject<JObject>(www.downloadHandler.text);
                        //时间戳字符串
                        var tick = jo["data"]["NCD_TIMESTAMP"].ToObject<string>();
                        // The Unix epoch is converted to the local time zone, so the result is
                        // local time.
                        DateTime staDt = TimeZone.CurrentTimeZone.ToLocalTime(
                            new DateTime(1970, 1, 1));
                        dt = staDt.AddSeconds(Convert.ToDouble(tick));
                        GameManager.instance.mgr_schedule.onlineTime = dt;
                        GameManager.instance.mgr_ad.state = jo["data"]["NCD_ADV_STATE"].ToObject<int>();
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                        OnGetOnlineTime?.Invoke(false, default(DateTime));
                        OnGetOnlineTime = null;
                        return;
                    }
                    OnGetOnlineTime?.Invoke(true, dt);
                    OnGetOnlineTime = null;
                };
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                OnGetOnlineTime?.Invoke(false, default(DateTime));
                OnGetOnlineTime = null;
            }
        }
        #endregion
    }

    /// <summary>
    /// One frame's time step; the change flags compare a single component of the clock, so a step
    /// of exactly 60 game seconds leaves isSecondChanged false.
    /// </summary>
    public struct GameFrameInfo
    {
        public float unScaledDeltaTime;
        public float realDeltaTime;
        public float gameDeltaTime;
        public DateTime lastGameTime;
        public DateTime curGameTime;
        
        public bool isSecondChanged => curGameTime.Second != lastGameTime.Second;
        public bool isMinuteChanged => curGameTime.Minute != lastGameTime.Minute;
        public bool isHourChanged => curGameTime.Hour != lastGameTime.Hour;
        public bool isDayChanged => curGameTime.Day != lastGameTime.Day;
        /// <summary>
        /// Orders run from game hour 8 up to, but not including, hour 23.
        /// </summary>
        public bool isOrderTime => curGameTime.Hour >= 8 && curGameTime.Hour < 23;

        /// <summary>
        /// Customer multiplier by game hour: 0 before 8, 0.25 from 8, 0.5 from 9, 1 from 10, 2 from
        /// 18, 1 from 21, 0.5 from 22, and 0.25 from 23.
        /// </summary>
        public float customerRate
        {
            get
            {
                if (curGameTime.Hour < 8)
                {
                    return 0;
                }

                if (curGameTime.Hour < 9)
                {
                    return 0.25f;
                }

                if (curGameTime.Hour < 10)
                {
                    return 0.5f;
                }

                if (curGameTime.Hour < 18)
                {
                    return 1f;
                }

                if (curGameTime.Hour < 21)
                {
                    return 2;
                }

                if (curGameTime.Hour < 22)
                {
                    return 1f;
                }

                if (curGameTime.Hour < 23)
                {
                    return 0.5f;
                }

                if (curGameTime.Hour < 24)
                {
                    return 0.25f;
                }

                return 0;
            }
        }
    }
}
