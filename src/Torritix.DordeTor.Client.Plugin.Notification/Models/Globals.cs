/*
 * Carries device, warranty, install, asset and language details, a few flags, the latest action
 * result and a reference to IUtilityProvider, all as settable properties. It holds no logic.
 * Whoever creates it fills the properties, and the nullable ones may stay null.
 */
using Torritix.DordeTor.Client.DomainModel;
using Torritix.DordeTor.Client.Plugin.Notification.Interfaces;
using Torritix.DordeTor.Client.Utilities.AddOnUtility;

namespace Torritix.DordeTor.Client.Plugin.Notification.Models
{
    public class Globals
    {
        public WarrantyDetails? WarrantyData { get; set; }
        public List<WarrantyDetails>? WarrantyList { get; set; }

        public string SALanguage { get; set; }
        public DeviceDetails? DeviceDetails { get; set; }
        public InstallDetails? InstallDetails { get; set; }

        public string? AddOnDownloadPath { get; set; }

        public bool isTriggeredOnFirstOneHour { get; set; }
        public DomainModel.Notification.ActionResult? Action { get; set; }

        public IUtilityProvider? Utilities { get; set; }

        public bool IsAdmin { get; set; }

        public AssetDetails AssetDetails { get; set; }

        public bool isWACButtonClick { get; set; }

        public IDependentPluginObject? dependentPluginObject { get; set; }
        public EProjectType SubClientType { get; set; }
        /// <summary>
        /// Defaults to HtmlCode when it is not assigned.
        /// </summary>
        public AddOnUtility.AddonFileType AddonFileType { get; set; } = AddOnUtility.AddonFileType.HtmlCode;
    }
}
