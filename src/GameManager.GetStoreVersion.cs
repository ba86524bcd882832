/*
 * Reads the app's public store listing page to find the version on sale and flags an update when
 * the running build is older. ThreadFunction only downloads, parses and fills the job's own
 * fields. OnFinished then writes the result into the GameManager singleton's daStoreInfo.
 * CheckStoreForUpdates in GameManager starts the job and waits on it.
 */
using UnityEngine;

public partial class GameManager : SingletonBase<GameManager>
{
    #region Async classes

    public class GetStoreVersion : ThreadedJob
    {
        /// <summary>
        /// Starts as the running build's version, so when no version is found in the page the
        /// stored value equals the current one and no update is flagged.
        /// </summary>
        private string _storeVersion = CurrentBundleVersion.version;
        private string _error = string.Empty;

        public GetStoreVersion()
        {

        }

        protected override void ThreadFunction()
        {
            System.Net.WebClient wc = new System.Net.WebClient();
            string url = "https://play.google.com/store/apps/details?id=com.pribevik.driveaheadsports&hl=en";
            string response;
            try
            {
                response = wc.DownloadString(url);

            }
            catch (System.Net.WebException)
            {
                _error = "Error downloading the resource: " + url;
                return;
            }
            catch (System.NotSupportedException)
            {
                _error = "WebClient.DownloadString doesn't support calling simultaneously from multiple threads";
                return;
            }

            // Lazily captures the text between the softwareVersion marker and the next '<', then
            // trims it, e.g. a capture of " 1.13.0 " becomes "1.13.0".
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("\"softwareVersion\">(.*?)<");

            System.Text.RegularExpressions.Match match = reg.Match(response);

            if (match.Success)
            {
                _storeVersion = match.Groups[1].ToString();
                _storeVersion = _storeVersion.Trim();
            }
        }

        /// <summary>
        /// Any download error is only logged, and daStoreInfo is left untouched.
        /// </summary>
        protected override void OnFinished()
        {
            if (!_error.Equals(string.Empty))
            {
                Debug.LogError(_error);
                return;
            }

            SingletonBase<GameManager>.Instance.daStoreInfo.currentStoreVersion = _storeVersion;
            // Validation comes first because VersionIsOlderThan calls int.Parse, which throws on a
            // part that is not a number.
            if (IsVersionStringValid(_storeVersion) && VersionIsOlderThan(CurrentBundleVersion.version, _storeVersion))
            {
                SingletonBase<GameManager>.Instance.daStoreInfo.updateAvailable = true;
            }
        }
    }
    #endregion
}
