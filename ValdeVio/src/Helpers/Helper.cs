/*
 * Finds and allocates MonkeyCache barrel keys for saved STPIR jobs. GetNextValidBarrelKey probes
 * numbered job-name keys from 1 upward until it finds an unused one. FindMyBarrelIndex scans the
 * active keys for a key that equals the given name, or for a job-name key whose stored job carries
 * that JobName.
 */
using MonkeyCache;
using MonkeyCache.FileStore;
using System.Linq;
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace ValdeVio.Helpers
{
    internal class Helper
    {
        public static string GetNextValidBarrelKey()
        {
            int index = 1;
            string idx;
            do
            {
                // The post-increment formats the current index before advancing it. For example,
                // if keys _1 and _2 exist, the loop returns the key ending in _3.
                idx = string.Format("STPIRPostDataJobName_{0}", index++);
            }
            while (Barrel.Current.Exists(idx));
            return idx;
        }

        public static string FindMyBarrelIndex(string barrelName)
        {
            if (string.IsNullOrEmpty(barrelName))
                return null;

            var keys = Barrel.Current.GetKeys(CacheState.Active);

            foreach (var item in keys)
            {
                if (item.Contains("STPIRPostData"))
                {
                    // Any STPIRPostData key can match by exact name.
                    if (item == barrelName)
                        return item;

                    // Only job-name keys are loaded from the barrel and compared by their stored
                    // JobName.
                    if (item.Contains("STPIRPostDataJobName") &&
                        Barrel.Current.Get<SavedSTPIRModel>(item).JobName == barrelName)
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }
}
