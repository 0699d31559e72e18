/*
 * Destroys its object once Timer seconds, copied at Start, have passed.
 */
using UnityEngine;

public class TimerDeathEffect : MonoBehaviour 
{
    public float Timer = 2;
    private float _Timer;

	void Start()
	{
		_Timer = Timer;
	}
	
	void Update()
	{
		_Timer -= Time.deltaTime;
		if( _Timer <= 0 )
		{
			Destroy( this.gameObject );
		}
	}
}
