/*
 * Decides whether a data update should be offered. The result is true only when a network
 * connection is up, DuroLib reports newer data for the language, and neither a cook process nor a
 * download is running.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Net;
using Telladex.Core;
using Telladex.Core.Cooking;
using static Telladex.Communication.JSONDownload;
using Telladex.DataAccess;

namespace SolbeNor {
    public static class UpdateCheck {
        public static async Task<bool> IsUpdateAvailable(string lang = null) {
            string curLang;
            // A null, empty or whitespace-only argument falls back to the repository's current
            // language code.
            if(String.IsNullOrWhiteSpace (lang)) {
                curLang = TelladexRepository.Langcode;
            } else {
                curLang = lang;
            }
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService (Android.Content.Context.ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            // Without an active, connected network no remote check is made and the result is
            // false.
            if ((activeConnection != null) && activeConnection.IsConnected) {
                DebugPrinter.WriteLine ("reachable, try to check for update..");
                bool timestampIsNewer = false;
                try {
                    // The constant is passed as the days component of the TimeSpan, with hours,
                    // minutes and seconds set to zero.
                    timestampIsNewer = await DuroLib.Instance.IsUpdateAvailable(curLang, new TimeSpan (CommonConsts.JSON.DAYS_TO_DOWNLOAD, 0, 0, 0));
                }
                catch (JSONDownloadException ex) {
                    DebugPrinter.WriteLine ("download exception:" + ex.ExType);
                    return false;
                }
                if (timestampIsNewer && !Cook.Instance.CookProcessActive && !DuroLib.Instance.DownloadActive) {
                    DebugPrinter.WriteLine ("update needed");
                    return true;
                } else {
                    DebugPrinter.WriteLine ("we are up to date");
                }
            }
            return false;
        }
    }
}
