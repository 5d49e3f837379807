/*
 * Finds the latest published version by loading the product home page and reading version numbers
 * from the path of the address the response came from. A failed page load and an exception while
 * parsing each become a failed Result with a localized message. Otherwise up to four numbers fill
 * an UpdateVersion, and missing ones stay 0.
 */
using HtmlAgilityPack;
using Dorroro.Gui.Common.Properties;
using Velteza.Common;
using Velteza.Common.Base;
using Velteza.UI.Common.Localization;
using System.IO.Compression;
using System;
using System.Collections.Generic;
using Res = Dorroro.Gui.Common.Properties.Resources;

namespace Dorroro.Gui.Common.UpdateManagement
{
    public class UpdateManager : IUpdateManager
    {
        public string DorroroHomeUrl => "https://support.example/cs/ww/en/view/67460624";

        public Result<UpdateVersion> GetActualDorroroVersion()
        {
            HtmlWeb htmlWeb = new HtmlWeb();

            try
            {
                htmlWeb.Load(DorroroHomeUrl);
            }
            catch (Exception)
            {
                return Result.Fail<UpdateVersion>(Res.Msg_DorroroGuiCommon_UpdateManager_DorroroPageNotAvailable);
            }

            string redirectUri = htmlWeb.ResponseUri.AbsolutePath;

            List<int> versionNumbers = new List<int>
            {
                0,
                0,
                0,
                0
            };

            try
            {
                // Only the last path segment counts, split on '-', so "/name-5-1-2-0-setup" gives
                // 5, 1, 2, 0. Numbers come only from the first run of numeric parts, at most four
                // of them. A path with no numbers succeeds as 0.0.0.0.
                string[] versionParts = redirectUri.Substring(redirectUri.LastIndexOf('/')).Split('-');


                int partIndex = 0;
                bool endCheck = false;
                bool startCheck = false;
                foreach (string part in versionParts)
                {
                    if (int.TryParse(part, out int partNumber) && partIndex < 4 && !endCheck)
                    {
                        startCheck = true;
                        versionNumbers[partIndex] = partNumber;
                        partIndex++;
                    }
                    else if (startCheck)
                    {
                        endCheck = true;
                    }
                }
            }
            catch (Exception )
            {
                return Result.Fail<UpdateVersion>(Res.Msg_DorroroGuiCommon_UpdateManager_InvalidDorroroVersionFormat);
            }


            return Result.Ok<UpdateVersion>(new UpdateVersion(versionNumbers[0], versionNumbers[1], versionNumbers[2], versionNumbers[3]));
        }
    }
}
