/*
 * Tracks whether a pooled object is checked out and whether Init has run; ObjectPool drives
 * Checkout, CheckIn, Init and TryClean, and subclasses can override Clean and Init.
 */
using UnityEngine;

public class Poolable : MonoBehaviour 
{
    private bool checkedOut = false;
    private bool inited = false;

    public bool CheckedOut
    {
        get{return checkedOut;}
    }

    public void Checkout()
    {
        checkedOut = true;
    }

    public void CheckIn()
    {
        if (!CheckedOut)
        {
            throw new UnityException("Can't check in when not checked out");
        }
        checkedOut = false;
    }
	
    /// <summary>
    /// Clean is skipped for objects that were never initialised.
    /// </summary>
    public void TryClean()
    {
        if (inited)
        {
            Clean();
        }
    }
    
    protected virtual void Clean()
    {

    }
    
    virtual public void Init()
    {
        inited = true;
    }
}
