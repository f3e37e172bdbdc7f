/*
 * Picks the ad type and placement channel index; defaults are Reward on channel 0.
 */
using System;

namespace EvlaLio
{
    [Serializable]
    public class ADRequest
    {
        public ADType adType;
        public int channel;
        public ADRequest(ADType adType = ADType.Reward, int channel = 0)
        {
            this.adType = adType;
            this.channel = channel;
        }
    }
}
