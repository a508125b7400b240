/*
 * Plain carrier for a manufacturer's five picture numbers and its web, mail and phone contacts;
 * nothing is initialised, so unset pictures read 0 and unset texts read null.
 */
namespace Dial.PlugInComponents.Model;

/// <summary>
/// The manufacturer's logos and contact data.
/// </summary>
public class ManufacturerInfos
{
    public int ManufacturerPicture1 { get; set; }
    public int ManufacturerPicture2 { get; set; }
    public int ManufacturerPicture3 { get; set; }
    public int ManufacturerPicture4 { get; set; }
    public int ManufacturerPicture5 { get; set; }
    public string Url { get; set; }
    public string Email { get; set; }
    public string Email2 { get; set; }
    public string Telephone { get; set; }
    public string Telephone2 { get; set; }
    public string MobilePhone { get; set; }
    public string MobilePhone2 { get; set; }
}
