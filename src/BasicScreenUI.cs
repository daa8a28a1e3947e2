using UnityEngine;

public class BasicScreenUI : MonoBehaviour
{
    public EMOpenCloseMotion panel;
    
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    /// <summary>
    /// Virtual so screens can add their own steps around opening and closing the panel.
    /// </summary>
    public virtual void Show()
    {
        panel.Open();
    }

    public virtual void Hide()
    {
        panel.Close();
    }
    
    
}
