// Stands in for the model descriptions of the host's 3D model toolbox; this UTF-8 JSON format stands for its M3D/M4D files and is not it:
// M3D {"Name", "DataItem": {"Size": {"X","Y","Z"}, "Leos": [{"Name", "Shape2D", "Transformation": {"Size", "Position",
// "Rotation"}}]}, "Previews": [{"Picture": "<base64 image>"}]}; M4D {"DataItems": [M3D, ...], "Previews"}; metres, degrees.
namespace M3DToolBox.Abstract;

public interface IM3dDescr
{
    string Name { get; }

    ModelDataItem DataItem { get; }

    void LoadFile(byte[] content);
}

public interface IM4dDescr
{
    IEnumerable<IM3dDescr> DataItems { get; }

    void LoadFile(byte[] content);
}

public class ModelDataItem
{
    public ModelVector Size { get; set; }

    public List<ModelLeo> Leos { get; set; } = new();
}

public class ModelTransformation
{
    public ModelVector Size { get; set; }

    public ModelVector Position { get; set; }

    public ModelVector Rotation { get; set; }
}

public class ModelVector
{
    public double X { get; set; }

    public double Y { get; set; }

    public double Z { get; set; }

    internal object[] ToArray() => new object[] { X, Y, Z };
}
