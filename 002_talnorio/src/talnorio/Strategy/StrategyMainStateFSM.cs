/*
 * Input states for the strategy map, registered in a StrategyMainFSM keyed by MainStateType. Every
 * state shares the camera, the StrategyMain controller and the ship manager. The input states turn
 * a touch into a raycast pick and report it to StrategyMain: deploying or cancelling a fleet,
 * choosing a destination, or readying a skill. The two move states only keep the camera on the
 * moving ship. How fully touches are handled depends on the tutorial's free-play flag, which each
 * state reads once when it is built.
 */
namespace talnorio.Strategy
{
	using UniRx;
	using UnityEngine;
	using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using arpeggio.protocol;
    using arpeggio.net.protocol;
    using GodTouches;
	
	public class StrategyMainState : StrategyBaseState<MainStateType>
	{
		protected readonly UnityEngine.Camera camera =null;
		protected readonly StrategyMain mainScript = null;
		protected readonly StrategyShipMgr mgrScript = null;
		/// <summary>
		/// It is read from the tutorial only in the constructor below, so a state built before free
		/// play keeps false.
		/// </summary>
		protected bool isDrag = true;
		protected StrategyMainState( MainStateType _type ,UnityEngine.Camera _camera ,StrategyMain _mainScript,StrategyShipMgr _mgrScript )
		: base( _type )
		{
			camera = _camera;
			mainScript = _mainScript;
			mgrScript = _mgrScript;
			if(Singleton<talnorio.Global.Tutorial.TutorialPlayer>.Instance.IsFreePlay())
			{
				isDrag=true;
			}
			else
			{
				isDrag=false;
			}
		}
		
		/// <summary>
		/// This constructor leaves camera and both scripts null and uses MainStateType.None, so
		/// Picking always returns null.
		/// </summary>
		public StrategyMainState()
		:base(MainStateType.None)
		{
		}
		 ~StrategyMainState()
		{
		}
		/// <summary>
		/// Returns the nearest collider under the mouse within 1000 units on layer _mask, or null
		/// if there is no camera, no hit, or the hit object lacks _tag.
		/// </summary>
		public UnityEngine.GameObject Picking(string _tag ,int _mask )
		{
			UnityEngine.GameObject obj = null;
			if( camera != null)
			{
				Ray _ray = camera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				
				// The mask is the single bit 1<<_mask, so _mask is a layer index. Only the first
				// hit counts, so a differently tagged collider in front hides a tagged one behind
				// it.
				if (Physics.Raycast(_ray, out hit, 1000, 1<<_mask))
				{
					if(hit.collider.gameObject.CompareTag(_tag))
					{
						obj = hit.collider.gameObject;
					}
				}
			}
			return obj;
		}
	}
	/////////////////////////////////////////////////////////////////////////
	//----------------------------Wait-----------------------------
	public class StrategyMainWaitState : StrategyMainState
	{
		public StrategyMainWaitState( UnityEngine.Camera _camera ,StrategyMain _mainScript,StrategyShipMgr _mgrScript )
		: base( MainStateType.Wait ,_camera ,_mainScript , _mgrScript )
		{
		}
		 ~StrategyMainWaitState()
		{
		}
		public override void Enter()
		{
			base.Enter() ;
		}
		public override void Exit()
		{
			base.Exit() ;
		}
		/// <summary>
		/// The wait state ignores input.
		/// </summary>
		public override void Update()
		{
		}
	}
	/////////////////////////////////////////////////////////////////////////
	public class StrategyMainDepolyState : StrategyMainState
	{
		private Vector3 startPos = Vector3.zero;
		public StrategyMainDepolyState( UnityEngine.Camera _camera ,StrategyMain _mainScript,StrategyShipMgr _mgrScript )
		: base( MainStateType.DepolyShip ,_camera ,_mainScript , _mgrScript )
		{
		}
		 ~StrategyMainDepolyState()
		{
		}
		public override void Update()
		{
			// Outside free play, deployment taps are ignored entirely.
			if(isDrag==false)return;
			switch (GodTouch.GetPhase())
			{
				case GodPhase.Began:
				{
					startPos = GodTouch.GetPosition(0);
				}
				break;
				case GodPhase.Moved:
				{
				}
				break;
				// Work is done on release: a tap on my ship resolves to the position it occupies;
				// otherwise a position node is picked directly.
				case GodPhase.Ended:
				{
					GameObject CurShipPos = null;
					Vector3 endPos = GodTouch.GetPosition(0);
					
					//味方艦を触ったら、その艦を配置解除する
					{
						var obj = Picking("StrategyShip",13);
						if( obj != null)
						{
							CurShipPos = obj.GetComponent<StrategyShip>().CurPosObj;
						}
						else
						{
							CurShipPos = Picking("StrategyPos",12);
						}
					}
					if( CurShipPos != null)
					{
						var shipPos = CurShipPos.GetComponent<StrategyShipPos>();
						// The ship is looked up by the position's index, so tapping an empty node
						// gives null here.
						var ship = mgrScript.SearchMyShipWithPosIdx( shipPos.Idx );
						if(ship != null)
						{
							// Cancelling and opening fleet selection are not exclusive: an
							// occupied position that is still designatable is first cleared and
							// then offered for a new fleet.
							mainScript.OnDepolyCancel(CurShipPos , ship);
						}
						if(shipPos.IsDesignateAble() )
						{
							mainScript.OnSelectFleetStart(CurShipPos);
						}
					}
				}
				break;
				default:
					break;
			}
		}
	}
	/////////////////////////////////////////////////////////////////////////
	public class StrategyMainMyShipState : StrategyMainState
	{
		private Vector3 startPos = Vector3.zero;
		public StrategyMainMyShipState( UnityEngine.Camera _camera ,StrategyMain _mainScript,StrategyShipMgr _mgrScript )
		: base( MainStateType.SelectMyShip ,_camera ,_mainScript , _mgrScript )
		{
		}
		 ~StrategyMainMyShipState()
		{
		}
		public override void Update()
		{
			// The phase is read once per frame and used by both branches.
			var phase = GodTouch.GetPhase();
			
			// In free play, any pick, including null, is passed on while a ship is selected;
			// otherwise only positions already holding a ship are passed on.
			if(isDrag==true )
			{
				switch ( phase )
				{
					case GodPhase.Began:
					{
						// Each touch start clears the camera's IsStop flag.
						camera.GetComponent<StrategyCamera>().IsStop = false;
						Vector3 endPos = GodTouch.GetPosition(0);
						if( mgrScript.CurShip != null)
						{
							var obj = Picking("StrategyPos",12);
							mainScript.OnSelectPosNode(obj );
						}
					}
					break;
					case GodPhase.Moved:
					{
					}
					break;
					case GodPhase.Ended:
					{
					}
					break;
					default:
						break;
				}
			}
			else
			{
				switch ( phase )
				{
					case GodPhase.Began:
					{
						camera.GetComponent<StrategyCamera>().IsStop = false;
						Vector3 endPos = GodTouch.GetPosition(0);
						if( mgrScript.CurShip != null)
						{
							var obj = Picking("StrategyPos",12);
							if( obj != null)
							{
								var posShip = obj.GetComponent<StrategyShipPos>();
								if( posShip.CurShip != null)
								{
									mainScript.OnSelectPosNode(obj );
								}
							}
						}
					}
					break;
					case GodPhase.Moved:
					{
					}
					break;
					case GodPhase.Ended:
					{
					}
					break;
					default:
						break;
				}
			}
		}
	}
	/////////////////////////////////////////////////////////////////////////
	public class StrategyMainMyShipSkillState : StrategyMainState
	{
		private Vector3 startPos = Vector3.zero;
		public StrategyMainMyShipSkillState( UnityEngine.Camera _camera ,StrategyMain _mainScript,StrategyShipMgr _mgrScript )
		: base( MainStateType.SkillMyShip ,_camera ,_mainScript , _mgrScript )
		{
		}
		 ~StrategyMainMyShipSkillState()
		{
		}
		public override void Update()
		{
			if(isDrag==false)return;
			switch (GodTouch.GetPhase())
			{
				case GodPhase.Began:
				{
					startPos = GodTouch.GetPosition(0);
				}
				break;
				case GodPhase.Moved:
				{
				}
				break;
				case GodPhase.Ended:
				{
		            // On release, a position node picked on layer 12 is passed to OnSkillReady; a
		            // miss does nothing.
		            GameObject obj = Picking("StrategyPos" ,12 );
					if( obj != null)
					{
						mainScript.OnSkillReady(obj );
					}
				}
				break;
				default:
					break;
			}
		}
	}
	/////////////////////////////////////////////////////////////////////////
	public class StrategyMainMoveShipState : StrategyMainState
	{
		protected Vector3 startPos = Vector3.zero;
		protected StrategyMainMoveShipState( MainStateType _type ,UnityEngine.Camera _camera ,StrategyMain _mainScript,StrategyShipMgr _mgrScript )
		: base( _type ,_camera ,_mainScript , _mgrScript )
		{
		}
		 ~StrategyMainMoveShipState()
		{
		}
		public override void Update()
		{
			// CurShip must be set while either move state runs; the camera follows it only while
			// its OrgShipObj is active.
			if(mgrScript.CurShip.GetComponent<StrategyShip>().OrgShipObj.activeSelf)
			{
				camera.GetComponent<StrategyCamera>().SetTargetPosition(mgrScript.CurShip.transform.position);
			}
		}
	}
	/////////////////////////////////////////////////////////////////////////
	public class StrategyMainMoveMyShipState : StrategyMainMoveShipState
	{
		/// <summary>
		/// The my-ship and enemy-ship move states differ only in the MainStateType they register
		/// under.
		/// </summary>
		public StrategyMainMoveMyShipState( UnityEngine.Camera _camera ,StrategyMain _mainScript,StrategyShipMgr _mgrScript )
		: base( MainStateType.MoveMyShip ,_camera ,_mainScript , _mgrScript )
		{
		}
		 ~StrategyMainMoveMyShipState()
		{
		}
	}
	/////////////////////////////////////////////////////////////////////////
	public class StrategyMainMoveEnemyShipState : StrategyMainMoveShipState
	{
		public StrategyMainMoveEnemyShipState( UnityEngine.Camera _camera ,StrategyMain _mainScript,StrategyShipMgr _mgrScript )
		: base( MainStateType.MoveEnemyShip ,_camera ,_mainScript , _mgrScript )
		{
		}
		 ~StrategyMainMoveEnemyShipState()
		{
		}
	}
	//////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////
	//////////////////////////////////////////////////////////////////////////////////////
	/////////////////////////////////////////////////////////////////////////
	//------------------------MainFSM----------------------
	public class StrategyMainFSM : StrategyBaseFSM<MainStateType, StrategyMainState>
	{
		public StrategyMainFSM()
		:base()
		{
		}
		 ~StrategyMainFSM()
		{
		}
		/// <summary>
		/// Adds six states, one for each type from Wait to MoveEnemyShip, each given the same
		/// camera, controller and ship manager.
		/// </summary>
		public void Init( UnityEngine.Camera _camera ,StrategyMain _mainScript ,StrategyShipMgr _mgrScript )
		{
			Add( new StrategyMainWaitState( _camera ,_mainScript ,_mgrScript ) );
			Add( new StrategyMainDepolyState( _camera  ,_mainScript ,_mgrScript ) );
			Add( new StrategyMainMyShipState( _camera  ,_mainScript ,_mgrScript ) );
			Add( new StrategyMainMyShipSkillState( _camera  ,_mainScript ,_mgrScript ) );
			Add( new StrategyMainMoveMyShipState( _camera  ,_mainScript ,_mgrScript ) );
			Add( new StrategyMainMoveEnemyShipState( _camera  ,_mainScript ,_mgrScript ) );
		}
	}
}
