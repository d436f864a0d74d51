using Spine;


/// <summary>
/// Spine entity driven by PORTAL_STATE. default(PORTAL_STATE) needs a behavior.
/// </summary>
public class  PortalTest: AbstractSpineEntity<PORTAL_STATE>
{
     
}
