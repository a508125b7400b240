using Dial.IESTM33.Model.IESTM.EmitterNS.EmissionFacesNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the six emitting faces. A face is written only when it has data to write.
/// </summary>
public class EmissionAreas
{
    private TopFace _topFace;
    private BottomFace _bottomFace;
    private C0Face _c0Face;
    private C90Face _c90Face;
    private C180Face _c180Face;
    private C270Face _c270Face;

    /// <summary>
    /// Every face is created here because each ShouldSerialize check below dereferences its face.
    /// Setting a face to null makes that check throw during serialization.
    /// </summary>
    public EmissionAreas()
    {
        _c270Face = new C270Face();
        _c180Face = new C180Face();
        _c90Face = new C90Face();
        _c0Face = new C0Face();
        _bottomFace = new BottomFace();
        _topFace = new TopFace();
    }

    /// <summary>
    /// Conditional serialization check for Top Face
    /// </summary>
    public bool ShouldSerializeTopFace()
    {
        // The face is written if it has an area or a count. When both are empty, the whole TopFace
        // element is left out.
        return TopFace.ShouldSerializeTopArea() || TopFace.ShouldSerializeNumberTop();
    }

    /// <summary>
    /// Details of the emitter's top face
    /// </summary>
    public TopFace TopFace
    {
        get { return _topFace; }
        set { _topFace = value; }
    }

    /// <summary>
    /// Conditional serialization check for Bottom Face
    /// </summary>
    public bool ShouldSerializeBottomFace()
    {
        // Same rule as the top face: BottomFace is written only if its area or its count would be
        // written.
        return BottomFace.ShouldSerializeBottomArea() || BottomFace.ShouldSerializeNumberBottom();
    }

    /// <summary>
    /// Details of the emitter's bottom face
    /// </summary>
    public BottomFace BottomFace
    {
        get { return _bottomFace; }
        set { _bottomFace = value; }
    }

    /// <summary>
    /// Conditional serialization check for LHS Face
    /// </summary>
    public bool ShouldSerializeC0Face()
    {
        // C0Face is written if either its count or its area would be written.
        return C0Face.ShouldSerializeNumberC0() || C0Face.ShouldSerializeC0Area();
    }

    /// <summary>
    /// Details of the emitter's C0 face
    /// </summary>
    public C0Face C0Face
    {
        get { return _c0Face; }
        set { _c0Face = value; }
    }

    /// <summary>
    /// Conditional serialization check for C90 Face
    /// </summary>
    public bool ShouldSerializeC90Face()
    {
        // C90Face is written if either its count or its area would be written.
        return C90Face.ShouldSerializeNumberC90() || C90Face.ShouldSerializeC90Area();
    }

    /// <summary>
    /// Details of the emitter's C90 face
    /// </summary>
    public C90Face C90Face
    {
        get { return _c90Face; }
        set { _c90Face = value; }
    }

    /// <summary>
    /// Conditional serialization check for RHS Face
    /// </summary>
    public bool ShouldSerializeC180Face()
    {
        // C180Face is written if either its count or its area would be written.
        return C180Face.ShouldSerializeNumberC180() || C180Face.ShouldSerializeC180Area();
    }

    /// <summary>
    /// Details of the emitter's C180 face
    /// </summary>
    public C180Face C180Face
    {
        get { return _c180Face; }
        set { _c180Face = value; }
    }

    /// <summary>
    /// Conditional serialization check for C270 Face
    /// </summary>
    public bool ShouldSerializeC270Face()
    {
        // C270Face is written if either its count or its area would be written.
        return C270Face.ShouldSerializeNumberC270() || C270Face.ShouldSerializeC270Area();
    }

    /// <summary>
    /// Details of the emitter's C270 face
    /// </summary>
    public C270Face C270Face
    {
        get { return _c270Face; }
        set { _c270Face = value; }
    }
}
