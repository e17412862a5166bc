[global::System.Serializable]
public class DestroyotherRickshaws : global::UnityEngine.MonoBehaviour
{
    public DestroyotherRickshaws () 
    {
    }
    public virtual void  Start () 
    {
        // Keeps this object only when its name equals the string saved under "Auto"; otherwise
        // destroys it.
        if(global::UnityEngine.PlayerPrefs.GetString("Auto")!=this.gameObject.name)global::UnityEngine.Object.Destroy(this.gameObject);
    }
    public virtual void  Main () 
    {
    }
}
