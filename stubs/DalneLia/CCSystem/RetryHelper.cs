// Stand-in for DalneLia.CCSystem.RetryHelper, a library of the maker's that this repo does not hold.
using System;

namespace DalneLia.CCSystem
{
    public static class RetryHelper
    {
        /// <summary>
        /// Calls <paramref name="action"/> until it returns true, up to <paramref name="retryTimes"/>
        /// tries. Returns the last result, or rethrows the last exception when the last try threw.
        /// </summary>
        public static bool DoAndRetryWhenFailed(Func<bool> action, Action<Exception> onFailure = null, int retryTimes = 3)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    var result = action();
                    if (result || attempt >= retryTimes)
                    {
                        return result;
                    }
                }
                catch (Exception e) when (attempt < retryTimes)
                {
                    onFailure?.Invoke(e);
                }
            }
        }
    }
}
