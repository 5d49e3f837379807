/*
 * Finds the newest published version by loading a support web page with HtmlAgilityPack and
 * reading numbers from the path the request ended on after redirects. The last path segment is
 * split on hyphens. The first run of up to four integer pieces becomes major, minor, service pack
 * and build in an UpdateVersion.
 */
using System;
using System.Collections.Generic;

using FileHelpers;
using HtmlAgilityPack;
using Velteza.Common.Base;

using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.UpdateManagement
{
   public class UpdateManager : IUpdateManager
   {
      public string DorroroHomeUrl
      {
         get
         {
            return @"https://support.vendor.example/cs/ww/en/view/67460624";
         }
      }

      public Result<UpdateVersion> GetActualDorroroVersion()
      {
         HtmlWeb web = new HtmlWeb();
         try
         {
            web.Load(this.DorroroHomeUrl);
         }
         catch (Exception)
         {
            // no connection availale.
            return Result.Fail<UpdateVersion>(Resources.Msg_DorroroGuiCommon_UpdateManager_DorroroPageNotAvailable);
         }

         var path = web.ResponseUri.AbsolutePath;
         List<int> retval = new List<int> { 0, 0, 0, 0 };


         try
         {
            char[] separator = new char[] { '-' };
            // Example: the segment "/tool-v-5-1-2-3-x" splits into "/tool", "v", "5", "1", "2",
            // "3", "x" and gives 5.1.2.3. Once a non-number follows the run, later numbers are
            // ignored.
            var res = path.Substring(path.LastIndexOf(@"/")).Split(separator);
            int i = 0;
            bool bAfterVersion = false;
            bool bInVersion = false;

            foreach (var item in res)
            {
               int result;
               if (Int32.TryParse(item, out result) && i < 4 && !bAfterVersion)
               {
                  bInVersion = true;
                  retval[i] = result;
                  i++;
               }
               else
               {
                  if (bInVersion)
                     bAfterVersion = true;
               }
            }
         }
         catch (Exception)
         {
            return Result.Fail<UpdateVersion>(Resources.Msg_DorroroGuiCommon_UpdateManager_InvalidDorroroVersionFormat);   
         }

         return Result.Ok<UpdateVersion>(new UpdateVersion(retval[0], retval[1], retval[2], retval[3]));
      }
   }

   public class UpdateVersion
   {
      public UpdateVersion(int major, int minor, int servicePack, int build)
      {
         Major = major;
         Minor = minor;
         ServicePack = servicePack;
         Build = build;
      }

      public int Major { get; }
      public int Minor { get; }
      public int ServicePack { get; }
      public int Build { get; }

      public long VersionValue
      {
         get
         {
            return Major * 1000000 +
                   Minor * 10000 +
                   ServicePack * 100 +
                   Build;
         }
      }

      public string GetVersionString()
      {
         return $"{Major}.{Minor}.{ServicePack}.{Build}";
      }
   }
}
