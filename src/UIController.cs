/*
 * Component with an empty Start and Update, so it adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {
	void Start() {

    }

    void Update() {

    }
}
