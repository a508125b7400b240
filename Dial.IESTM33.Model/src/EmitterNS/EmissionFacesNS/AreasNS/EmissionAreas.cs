/*
 * Empty subclasses that give each face class's list its own area type; Bottom and Top derive from
 * the rectangular base directly, while C0/C180 and C90/C270 pair up on two other base classes.
 */
namespace Dial.IESTM33.Model.IESTM.EmitterNS.EmissionFacesNS.AreasNS
{
    #region BottomArea

    public class BottomArea : EmissionAreaBase
    {
    
    }

    #endregion

    #region C0Area

    public class C0Area : EmissionCAreaBase
    {
    
    }

    #endregion

    #region C180Area

    public class C180Area : EmissionCAreaBase
    {
    
    }


    #endregion

    #region C270Area

    public class C270Area : EmissionC2AreaBase
	{
		
	}

    #endregion

    #region C90Area

    public class C90Area : EmissionC2AreaBase
	{
		
	}

    #endregion

    #region TopArea

    public class TopArea : EmissionAreaBase
    {

    }

    #endregion
}
