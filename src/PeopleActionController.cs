/*
 * Plays random animations: after 3 to 5 seconds, and then every 5 to 7 seconds, it sets the
 * Animator's Status integer to a random value.
 */
using UnityEngine;

public class PeopleActionController : MonoBehaviour {

	private Animator anim;


	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>(); 

		float randomTime = Random.Range(3f, 5f);
		Invoke("changeAnim", randomTime);
	}

	/// <summary>
	/// 人物动作切换
	/// </summary>
	void changeAnim(){
		// The integer Random.Range excludes its upper bound, so Status is 1 to 4.
		int status = Random.Range(1, 5);

		anim.SetInteger("Status", status);
		
		float randomTime = Random.Range(5f, 7f);
		Invoke("changeAnim", randomTime);
	}
}
