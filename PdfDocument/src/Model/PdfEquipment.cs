/*
 * One equipment row of an article; PdfDocument keeps at most ten of these rows.
 */
namespace PdfDocument.Model
{
    public class PdfEquipment
    {
        public string Name { get; set; }
        public string TechnicalInfo { get; set; }
    }
}
