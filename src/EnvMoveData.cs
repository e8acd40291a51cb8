/// <summary>
/// Plain serializable holder for integer position, rotation, scale and factor values, with no
/// behavior.
/// </summary>
[System.Serializable]
public class EnvMoveData
{
   
    public int posx = 0;
    public int posy = 0;
    public int posz = 0;
    public int rotx = 0;
    public int roty = 0;
    public int rotz = 0;
    /// <summary>
    /// Scale axes default to 10000 rather than zero.
    /// </summary>
    public int scalex = 10000;
    public int scaley = 10000;
    public int scalez = 10000;
    [UnityEngine.SerializeField]
    public int factor = 100;
    
}
