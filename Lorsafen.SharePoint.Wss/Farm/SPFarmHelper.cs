using Microsoft.SharePoint.Administration;
using Lorsafen.Utils;

namespace Lorsafen.SharePoint.Wss.Farm
{
    /// <summary>
    /// Helpers over the farm.
    /// </summary>
    public class SPFarmHelper : WssHelperBase
    {
        private const string STR_ClassName = "SPFarmHelper";

        /// <summary>
        /// Adds the value, XML-serialised, to the farm's property bag or replaces the one there.
        /// </summary>
        public static void AddProperty<T>(SPFarm farm, string name, T propertyValue)
        {
            TraceHelper.TraceMethodStart(TraceSwitch, STR_ClassName, "AddProperty");

            ValidationHelper.VerifyObjectArgument(farm, "farm");

            farm.Properties[name] = ToPropertyValue(name, propertyValue);
            farm.Update();

            TraceHelper.TraceMethodEnd(TraceSwitch, STR_ClassName, "AddProperty");
        }
    }
}
