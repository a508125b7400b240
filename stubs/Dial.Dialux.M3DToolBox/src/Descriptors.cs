// Stands in for the COM face of the host's 3D model toolbox: M3D and M4D descriptions loaded from bytes, their data item and LEO descriptors and previews.
using System.Collections;
using M3DToolBox.Impl;

namespace Dial.Dialux.M3DToolBox;

public interface IStaticCollection : IEnumerable
{
    int Count { get; }

    object this[int index] { get; }
}

public interface IPreview
{
    /// <summary>
    /// The picture file as byte[].
    /// </summary>
    object SavePictureToSafearray();
}

public interface ILEODescr
{
    string Name { get; }

    int Shape2D { get; }

    /// <summary>
    /// Size, position and rotation: X, Y and Z as an object[] of doubles.
    /// </summary>
    object Size { get; }

    object Position { get; }

    object Rotation { get; }
}

public interface IDataItemDescr3
{
    string Name { get; }

    /// <summary>
    /// An IStaticCollection of ILEODescr.
    /// </summary>
    object LEODescrs { get; }
}

public interface IM3DDescr3
{
    void LoadSafeArray(ref object content);

    object LEODescrs { get; }
}

/// <summary>
/// An M3D: one data item with its LEOs.
/// </summary>
public class M3DDescr : IM3DDescr3
{
    private M3dDescr _model = new();

    /// <summary>
    /// An IStaticCollection of IPreview.
    /// </summary>
    public object Previews => new StaticCollection(_model.Previews);

    public object LEODescrs => new StaticCollection(_model.DataItem.Leos);

    public void LoadSafeArray(ref object content)
    {
        _model = new M3dDescr();
        _model.LoadFile((byte[])content);
    }
}

public class M3DDescrClass : M3DDescr
{
}

/// <summary>
/// An M4D: several named data items.
/// </summary>
public class M4DDescr
{
    private M4dDescr _model = new();

    /// <summary>
    /// An IStaticCollection of IDataItemDescr3.
    /// </summary>
    public object DataItemDescrs => new StaticCollection(_model.DataItems);

    public void LoadSafeArray(ref object content)
    {
        _model = new M4dDescr();
        _model.LoadFile((byte[])content);
    }
}

internal sealed class StaticCollection : IStaticCollection
{
    private readonly IList _items;

    public StaticCollection(IList items)
    {
        _items = items;
    }

    public int Count => _items.Count;

    public object this[int index] => _items[index];

    public IEnumerator GetEnumerator() => _items.GetEnumerator();
}
