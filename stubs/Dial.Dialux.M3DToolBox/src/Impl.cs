// Stands in for the model classes of the host's 3D model toolbox (.NET face), read from the JSON model format of ModelDescription.cs.
using System.Text;
using Dial.Dialux.M3DToolBox;
using M3DToolBox.Abstract;
using Newtonsoft.Json;

namespace M3DToolBox.Impl;

public abstract class PreviewsBase
{
    public List<Preview> Previews { get; set; } = new();
}

public class Preview : IPreview
{
    /// <summary>
    /// The picture file (PNG, JPEG, BMP ...).
    /// </summary>
    public byte[] Picture { get; set; }

    public object SavePictureToSafearray() => Picture;
}

/// <summary>
/// One data item of a model; an M4D holds several.
/// </summary>
public class M3dDescr : PreviewsBase, IM3dDescr, IDataItemDescr3
{
    public string Name { get; set; }

    public ModelDataItem DataItem { get; set; } = new();

    object IDataItemDescr3.LEODescrs => new StaticCollection(DataItem.Leos);

    public void LoadFile(byte[] content) => JsonConvert.PopulateObject(Encoding.UTF8.GetString(content), this);
}

public class M4dDescr : PreviewsBase, IM4dDescr
{
    public List<M3dDescr> DataItems { get; set; } = new();

    IEnumerable<IM3dDescr> IM4dDescr.DataItems => DataItems;

    public void LoadFile(byte[] content) => JsonConvert.PopulateObject(Encoding.UTF8.GetString(content), this);
}
