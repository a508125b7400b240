// Stands in for a light-emitting object's description in a model of the host's 3D model toolbox, for both its .NET and its COM face.
using Dial.Dialux.M3DToolBox;

namespace M3DToolBox.Abstract;

public class ModelLeo : ILEODescr
{
    public string Name { get; set; }

    public int Shape2D { get; set; }

    public ModelTransformation Transformation { get; set; }

    object ILEODescr.Size => Transformation?.Size?.ToArray();

    object ILEODescr.Position => Transformation?.Position?.ToArray();

    object ILEODescr.Rotation => Transformation?.Rotation?.ToArray();
}
