using UnityEngine;

//a derived script for inputs
public class ControlScript : MonoBehaviour {

	protected bool closeInput=false; //close input (used for character selection scene)
	protected bool isStunned=false;
	protected float stunnedTimer=0f;
	
	[HideInInspector]
	public DynamicObject dynamic;

	public string controlType = "HUMAN";
	
	
	//MAIN
	private void Awake () {
		dynamic=GetComponent<DynamicObject>(); //link to script
	}
	
	private void Update () {		
		CtrlUpdate();
	}



	
	//FUNCTIONS
	protected void CtrlUpdate () {
		
		// While the timer runs, input is forced closed every frame.
		if(stunnedTimer>0f)
		{
			isStunned=true;
			CloseInput();
			
			stunnedTimer-=Time.deltaTime;
			
			if(stunnedTimer<=0f)
			{
				// A shielding object keeps input closed after the stun ends.
				if(!dynamic.shielding)
					OpenInput();

				stunnedTimer=0f;
				isStunned=false;
			}
		}
	}

	
	public bool IsInputClosed()
	{
		return closeInput;
	}
	
	public void CloseInput()
	{
		closeInput=true;
	}

	/// <summary>
	/// A new stun replaces the remaining time instead of adding to it. It is ignored when the
	/// object is not stunnable.
	/// </summary>
	public virtual void GiveHitStun(float duration)
	{
		if(!dynamic.stunnable)
			return;

		stunnedTimer=duration;
		CloseInput();
		isStunned=true;
	}
	
	public void OpenInput()
	{
		closeInput=false;
	}

	/// <summary>
	/// Reopens input even while shielding.
	/// </summary>
	public void StopStun()
	{
		stunnedTimer=0.0f;
		isStunned=false;
		OpenInput();
	}
	
	public virtual bool GetNewButton(Button b)
	{
		// A paused game (timeScale 0) or closed input reports no presses.
		if(Time.timeScale==0f || closeInput)
			return false;
		
		return Controls.GetNewButton(dynamic.playerNum,b);
	}
	
	public virtual bool GetButton(Button b)
	{
		if(Time.timeScale==0f || closeInput)
			return false;
		
		return Controls.GetButton(dynamic.playerNum,b);
	}
	
	public virtual Vector2 GetMoveAxis()
	{ //will be overriden on child
		//Will return the input to move the dynamic object
		if(closeInput)
			return Vector2.zero;

		return GetMoveAxisBypass();
	}

	/// <summary>
	/// Ignores closeInput but still returns zero while paused. The Timeless methods ignore both.
	/// </summary>
	public virtual Vector2 GetMoveAxisBypass()
	{ //will be overriden on child
		//Will return the input to move the dynamic object
		if(Time.timeScale==0f)
			return Vector2.zero;

		return Controls.GetMoveAxis(dynamic.playerNum);
	}

	//Extra functions (can be overwriten as well

	//TimelessControls
	public bool GetTimelessNewButtonBypass(Button b)
	{
		return Controls.GetNewButton(dynamic.playerNum,b);
	}
	
	public bool GetTimelessButtonBypass(Button b)
	{
		return Controls.GetButton(dynamic.playerNum,b);
	}


	public virtual bool GetNewButtonBypass(Button b)
	{
		if(Time.timeScale==0f)
			return false;
		
		return Controls.GetNewButton(dynamic.playerNum,b);
	}
	
	public virtual bool GetButtonBypass(Button b)
	{
		if(Time.timeScale==0f)
			return false;
		
		return Controls.GetButton(dynamic.playerNum,b);
	}
	
	public bool IsStunned()
	{
		return isStunned;
	}
}
