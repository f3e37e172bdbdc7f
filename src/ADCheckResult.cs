/*
 * Carries an ad placement's loading and ready flags plus an info string.
 */
using System;

namespace EvlaLio
{
    [Serializable]
    public class ADCheckResult
    {
        public bool isLoading;
        public bool isReady;
        public string AdInfo;
    }
}
