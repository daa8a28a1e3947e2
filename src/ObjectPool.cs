/*
 * Keeps reusable copies of a prefab that carries a Poolable component. The constructor creates
 * inactive copies, Borrow activates one, initialises it and marks it checked out, and Return or
 * ReturnAll clean objects and put them back. pool holds the idle objects and registry holds every
 * object ever created, which is what lets ReturnAll recover everything at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool
{
    public int regrowAmount;
    private GameObject clone;
		private GameObject root;

    private List<Poolable> pool = new List<Poolable>();
    private List<Poolable> registry = new List<Poolable>();

    /// <summary>
    /// Parent for pooled objects when a pool has no root of its own; it must be set before such a
    /// pool is built or grown.
    /// </summary>
    public static GameObject globalRoot;

    private int borrowed = 0;

    public ObjectPool(GameObject objectType, int initSize = 20, GameObject root = null)
    {
        this.regrowAmount = 1;

        clone = objectType;
				this.root = root;

				for (int i = 0; i < initSize; i++) 
				{
						GameObject go = (GameObject) GameObject.Instantiate(clone);
						go.SetActive(false);
						if (root != null) 
						{
								go.transform.parent = root.transform;
						}
						else
						{
								go.transform.parent = globalRoot.transform;
						}
						Poolable p = go.GetComponent<Poolable>();
						if (p == null) 
						{
								throw new UnityException("Object " + go.name + " is not poolable");
						}
						pool.Add(p);
						registry.Add(p);
				}
    }
		
    public GameObject Borrow()
    {
        // Idle objects are taken from the front of the list; when none are left, regrowAmount new
        // copies are made and the first of them is handed out.
        borrowed++;
        if (pool.Count > 0)
        {
            Poolable p = pool[0];
            pool.RemoveAt(0);
            p.gameObject.SetActive(true);
            p.Init();
            p.Checkout();
            return p.gameObject;
        }
        else
        {
            //dynamic regrow
            Poolable p = null;
            for(int i = 0; i < regrowAmount; i++)
            {
                GameObject go = (GameObject)GameObject.Instantiate(clone);
                go.SetActive(false);
                if (root != null)
                {
                    go.transform.parent = root.transform;
                }
                else
                {
                    go.transform.parent = globalRoot.transform;
                }
                p = go.GetComponent<Poolable>();
                if (p == null)
                {
                    throw new UnityException("Object is not poolable");
                }
                pool.Add(p);
                registry.Add(p);
            }
            
            p = pool[0];
            pool.RemoveAt(0);
            p.gameObject.SetActive(true);
            p.Init();
            p.Checkout();
            return p.gameObject;
        }
    }

    public List<Poolable> GetRegistryList()
    {
        return registry;
    }

    public GameObject Borrow(Vector3 position, Quaternion rotation = new Quaternion())
    {
        GameObject go = Borrow();
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.transform.localEulerAngles = Vector3.zero;

        return go;
    }

    /// <summary>
    /// Rebuilds the idle list from the registry, cleaning and deactivating every object whether or
    /// not it was borrowed, and resets the borrowed count to zero.
    /// </summary>
    public void ReturnAll()
    {
        pool.Clear();
        for (int i = 0; i < registry.Count; i++)
        {
            Poolable p = registry[i];
            p.TryClean();
            p.gameObject.SetActive(false);
            pool.Add(p);
        }
        borrowed = 0;
    }

    public override string ToString()
    {
        // Example: with 20 objects created and 3 borrowed, this reads "Available: 17 Borrowed: 3".
        return "Available: " + pool.Count + " Borrowed: " + borrowed;
    }

    public delegate void CleanObjectDelegate(GameObject obj);

    public void Return(Poolable poolable, CleanObjectDelegate cleanDel = null)
    {
        borrowed--;
        poolable.TryClean();
        // CheckIn throws if the object is not checked out, before the object is deactivated or
        // re-added.
        poolable.CheckIn();
        poolable.gameObject.SetActive(false);
        pool.Add(poolable);
    }

}
