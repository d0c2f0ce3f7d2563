/*
 * A base for floating text indicators. Awake blanks its four text meshes and caches the transform
 * in tf for subclasses. Update destroys the object after 2 seconds.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IndicatorScript : MonoBehaviour {
	public TextMesh text;
	public TextMesh textShadow;
	public TextMesh textYellow;
	public TextMesh textYellowShadow;
	float lifeTime = 0;
	protected Transform tf;
	
	void Awake(){
		tf = transform;
		text.text = String.Empty;
		textShadow.text = String.Empty;
		textYellow.text = String.Empty;
		textYellowShadow.text = String.Empty;
	}
	
	void Update () {
		lifeTime += Time.deltaTime;
		if(lifeTime > 2)Destroy(gameObject);
	}
}
