/*
 * Holds a fixed static table that maps lowercase string keys to ordered lists of Android component
 * entries. Each entry is a package name, an activity class name and an optional URI. The table is
 * built once by a static initializer and exposed through a read-only dictionary interface.
 * Instances are plain data holders with settable properties, so nothing here launches or checks
 * any activity.
 */
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Helpers
{
    public class AndroidPowerManager
    {
        /// <summary>
        /// Uri defaults to null; in the table only one entry passes a third argument.
        /// </summary>
        public AndroidPowerManager(string componentName, string cls, string? uri = null)
        {
            ComponentName = componentName;
            Cls = cls;
            Uri = uri;
        }

        /// <summary>
        /// Package part of the component; entries under one key often share it and differ only in
        /// Cls.
        /// </summary>
        public string ComponentName { get; set; }
        public string Cls { get; set; }
        public string? Uri { get; set; }


        /// <summary>
        /// Lookups use the default case-sensitive ordinal string comparer, so keys must be given in
        /// lowercase, and the indexer throws on a missing key, so TryGetValue suits unknown input.
        /// Each list keeps its declaration order, and the lists stay ordinary mutable List
        /// instances.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, List<AndroidPowerManager>> PowerManagerIntents = new Dictionary<string, List<AndroidPowerManager>>
        {
            {  "xiaomi" ,new List<AndroidPowerManager>{
            new AndroidPowerManager("com.miui.securitycenter", "com.miui.permcenter.autostart.AutoStartManagementActivity"),
            new AndroidPowerManager("com.miui.securitycenter",  "com.miui.appmanager.ApplicationsDetailsActivity"),
            new AndroidPowerManager("com.miui.powerkeeper", "com.miui.powerkeeper.ui.HiddenAppsConfigActivity")
        } },
        {  "samsung" ,new List<AndroidPowerManager>{
            new AndroidPowerManager("com.samsung.android.lool", "com.samsung.android.sm.battery.ui.BatteryActivity"),
            new AndroidPowerManager("com.samsung.android.lool",   "com.samsung.android.sm.ui.battery.BatteryActivity")
        } },
        {  "huawei" ,new List<AndroidPowerManager>{
            new AndroidPowerManager("com.huawei.systemmanager", "com.huawei.systemmanager.appcontrol.activity.StartupAppControlActivity"),
            new AndroidPowerManager("com.huawei.systemmanager",   "com.huawei.systemmanager.optimize.process.ProtectActivity"),
            new AndroidPowerManager("com.huawei.systemmanager", "com.huawei.systemmanager.startupmgr.ui.StartupNormalAppListActivity")
        } },
        {  "asus" ,new List<AndroidPowerManager>{
            new AndroidPowerManager("com.asus.mobilemanager", "com.asus.mobilemanager.entry.FunctionActivity", "mobilemanager://function/entry/AutoStart"),
            new AndroidPowerManager("com.asus.mobilemanager",   "com.asus.mobilemanager.MainActivity")
        } },
        {  "htc" ,new List<AndroidPowerManager>{
            new AndroidPowerManager("com.htc.pitroad", "com.htc.pitroad.landingpage.activity.LandingPageActivity")
        } },
        {  "vivo" ,new List<AndroidPowerManager>{
            new AndroidPowerManager("com.vivo.permissionmanager", "com.vivo.permissionmanager.activity.BgStartUpManagerActivity")
        } },
        {  "oppo" ,new List<AndroidPowerManager>{
            new AndroidPowerManager("com.oppo.safe", "com.oppo.safe.permission.startup.StartupAppListActivity")
        } },
        {  "iqoo" ,new List<AndroidPowerManager>{
            new AndroidPowerManager("com.iqoo.secure", "com.iqoo.secure.ui.phoneoptimize.AddWhiteListActivity"),
            new AndroidPowerManager("com.iqoo.secure", "com.iqoo.secure.ui.phoneoptimize.BgStartUpManager")
        } }
    };
    }
}
