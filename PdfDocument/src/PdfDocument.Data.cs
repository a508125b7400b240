using System.Data;
using Newtonsoft.Json;

namespace PdfDocument
{
    public partial class PdfDocument
    {
        /// <summary>
        /// Registers each JSON string as a data source named after its array ("root", "Resources",
        /// "Manufacturer") and sets the template's Font variable.
        /// </summary>
        private void LoadData(string articleJson, string translationsJson, string manufacturerInfoJson, string fontFamily)
        {
            _report.RegData("root", JsonConvert.DeserializeObject<DataSet>(articleJson));
            _report.RegData("Resources", JsonConvert.DeserializeObject<DataSet>(translationsJson));
            _report.RegData("Manufacturer", JsonConvert.DeserializeObject<DataSet>(manufacturerInfoJson));
            _report["Font"] = fontFamily;
        }
    }
}
