/*
 * Start turns both lights off; afterwards ShowGreenLight and ShowRedLight each turn one on and the
 * other off.
 */
using UnityEngine;

public class TrafficLight : MonoBehaviour {
    public GameObject greenLight;
    public GameObject redLight;
	// Use this for initialization
	void Start () {
        greenLight.SetActive(false);
        redLight.SetActive(false);
	}
    public void ShowGreenLight()
    {
        greenLight.SetActive(true);
        redLight.SetActive(false);
    }
    public void ShowRedLight()
    {
        greenLight.SetActive(false);
        redLight.SetActive(true);
    }
}
