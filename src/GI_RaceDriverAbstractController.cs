/*
 * Base component for a race driver: subclasses supply throttle, steering, braking, speed,
 * race-line, target, navigation, activity and gear queries, and the base holds the state they
 * share. Awake finds the scene's GUI manager and marks the driver Disconnected until a subclass
 * connects it. An outside caller assigns the track manager ID through SetManagerID.
 * ActivateRecoveryMode switches NavMode between Recovery and LineFollowing.
 */
using UnityEngine;

public abstract class GI_RaceDriverAbstractController : MonoBehaviour {
	
	private int _TrackManagerID;

	protected GI_RaceDriverController_ConnectionStatus ConnectionStatus;
	
	// Recovery Mode Control
	protected float RecoveryTimer;
	protected GI_RaceDriverRecoveryDriveMode RecoveryDriveMode;
	protected Vector3 RecoveryStepStartPosition = Vector3.zero;
	protected float RecoveryStepMaxDuration = 3.0f;
	
	private GI_RaceGUIManager GUIManager;
	
	protected GI_RaceDriverNavigationMode NavMode;
	
	// Base methods for controlling steering and throttle values
	public abstract float GetThrottle();
	
	public abstract float GetSteering();
	
	public abstract bool IsBraking();
	
	public abstract float GetCurrentMPH();
	
	public abstract int GetCurrentRaceLine();
	
	public abstract int GetCurrentTarget();
	
	public abstract GI_RaceDriverNavigationMode GetNavigationMode();
	
	public abstract bool IsActive();
	
	public abstract GI_RaceDriverController_GearStatus GetGearStatus();
	
	
	public int TrackManagerID{get{return _TrackManagerID;}}
	
	public void SetManagerID(int id)
	{
		_TrackManagerID = id;
	}
	
	// Query Method
	public GI_RaceDriverController_ConnectionStatus GetConnectionStatus()
	{
		return ConnectionStatus;
	}
	
	
	/// <summary>
	/// Subclasses that override Awake must call base.Awake, or GUIManager stays unset and messages
	/// are dropped.
	/// </summary>
	protected virtual void Awake()
	{
		// Find the object that manages the RaceGUI
		GUIManager = ( GI_RaceGUIManager )FindObjectOfType ( typeof( GI_RaceGUIManager ) );
		
		ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Disconnected;
	}
	
	public void DispatchGUIMessage( string message, float duration )
	{
		// With no GUI manager in the scene the message is silently discarded.
		if (!GUIManager) return;	
		GI_GUIMessageInfo info = new GI_GUIMessageInfo();
		info.TheController = this;
		info.TheMessage = message;
		info.TheDuration = duration;
		GUIManager.EnqueueMessage( info, GI_GUIMessagePriority.Normal );
	}
	
	protected void ActivateRecoveryMode( bool activate )
	{
		// Activating resets the timer, records where this recovery step began and starts in
		// Forward drive mode. Deactivating only restores LineFollowing and leaves the recovery
		// fields as they were.
		if (activate)
		{
			NavMode = GI_RaceDriverNavigationMode.Recovery;
			RecoveryTimer = 0.0f;
			RecoveryStepStartPosition = transform.position;
			RecoveryDriveMode = GI_RaceDriverRecoveryDriveMode.Forward;
		}
		else
		{
			NavMode = GI_RaceDriverNavigationMode.LineFollowing;
		}
	}
	
}
