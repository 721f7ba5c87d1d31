/*
 * Exposes two public ints, nowX and nowY; its Unity callbacks do nothing.
 */
using UnityEngine;

public class SectorsManager : MyBehaviour 
{
    public int nowX;
    public int nowY;

	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}

    private void OnTriggerStay(Collider other)
    {
        
    }
}
