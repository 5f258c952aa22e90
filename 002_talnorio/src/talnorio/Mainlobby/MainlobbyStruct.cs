using UnityEngine;

namespace talnorio.Mainlobby
{
	/// <summary>
	/// Sortie state for a relay run; the two arrays always hold three slots, matching the fleet
	/// size, and a zero entry means an empty slot.
	/// </summary>
	public class RelayPlay
	{
		/// <summary>
		/// 릴레이 출격 여부에 대한 변수
		/// </summary>
		public int isRelay;

		/// <summary>
		/// 현재 스테이지의 index
		/// </summary>
		public long stageIdx;

		/// <summary>
		/// 출격할 함선들의 uid배열 
		/// </summary>
		public long[] arrayShipUid = new long[3] ;

		/// <summary>
		/// 출격할 함선들의 Idx배열
		/// </summary>
		public long[] arrayShipIdx = new long[3] ;
	
		public RelayPlay()
		{
			// Clears every slot to 0 so an unused position reads as "no ship" rather than
			// depending on the array's default.
			for(int i = 0;i < 3;i++)
			{
				arrayShipUid[i] = 0;
				arrayShipIdx[i] = 0;
			}
		}
	}

	[System.Serializable]
	public class RewardObj
	{
		public UISprite sprRewardImg;
		public UITexture texRewardImg;
		public UISprite sprRewardBGImg;
		public UILabel labelCount;

		public GameObject UIObj;
	}

	/// <summary>
	/// One sortie fleet of exactly three vessels; slot 0 is the leader, and an IDX of 0 marks an
	/// empty slot throughout this class.
	/// </summary>
	public class FleetManager
	{
		public Vessel[]		Fleet = new Vessel[3];//함대
		public int					fleetIdx;//첫 포메이션 숫자
		public bool					isClear;

		/// <summary>
		/// Every slot gets a Vessel up front, so Clear and the checks below can index Fleet[i]
		/// without null tests.
		/// </summary>
		public FleetManager()
		{
			for( int i = 0; i < 3; i++ )
			{
				Fleet[ i ] = new Vessel();
			}
		}
		
		/// <summary>
		/// Empties the fleet in place and keeps the three Vessel objects, so any outside references
		/// to them stay valid.
		/// </summary>
		public void Clear()
		{
			isClear = true;
			fleetIdx = 0;
			for( int i = 0; i < 3; i++ )
			{
				Fleet[i].IDX		= 0;
				Fleet[i].sameID		= 0;
				Fleet[i].shipPower	= 0;
				Fleet[i].UID		= 0;
			}
		}

		/// <summary>
		/// 기함이 있는지 체크
		/// </summary>
		/// <returns></returns>
		public bool IsLeaderExist()
		{
			//리더 함선이 있는지 확인한다
			return Fleet[0].IDX == 0 ? false : true;
		}

		/// <summary>
		/// Fleet에 함선이 모두 없는지 체크
		/// </summary>
		/// <returns></returns>
		public bool IsVesselEmpty()
		{
			// Returns false as soon as any slot has a non-zero IDX; a fleet with only side ships
			// and no leader still counts as not empty.
			for(int i = 0;i < 3;i++)
			{
				//하나라도 함선이 있으면 리턴 false
				if(Fleet[i].IDX != 0)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// 같은 화선이 파티에 속할수 있는지 체크
		/// </summary>
		/// <param name="_SameID"></param>
		/// <param name="_Index"></param>
		/// <returns></returns>
		public bool IsOKInsertMental(int _SameID, int _Index = -1)
		{
			//전체 돌면서 중복된 화선이 있는지 확인
			for(int i = 0;i < 3;i++)
			{
				// Skips the slot being replaced, so a ship can be put back into its own position;
				// the default of -1 matches no slot and checks all three.
				if(_Index == i)
				{
					continue;
				}

				//중복화선을 찾으면 false로 리턴
				if(Fleet[i].sameID == _SameID)
				{
					// An empty slot has sameID 0, so asking with _SameID 0 fails whenever any slot
					// is empty.
					return false;
				}
			}

			return true;
		}

		// Vessel
		public class Vessel
		{
			public long IDX;
			public long UID;
			public int sameID;
			public long shipPower;

			public Vessel()
			{

			}
			/// <summary>
			/// Copies only the four fields; nothing else is carried over.
			/// </summary>
			public void Copy( Vessel _Vessel)
			{
				IDX = _Vessel.IDX;
				UID = _Vessel.UID;
				sameID = _Vessel.sameID;
				shipPower = _Vessel.shipPower;
			}
		}
	}

	/// <summary>
	/// The constructor leaves rewardImgType null, unlike the two other image names, which start
	/// empty.
	/// </summary>
	public class Reward
	{
		public long rewardType;
		public long rewardIdx;
		public long rewardCount;
		public bool isMissionReward;
		
		public string rewardImageBGName;
		public string rewardImageName;
		public string rewardImgType;

		public bool isFirstReward;//최초보상인지 다음보상인지 여부(true가 최초보상)
		public bool AleadyFirstReceived;//이미 최초보상을 받았는지 여부(true가 받았음)

		public Reward()
		{
			rewardType		= 0;
			rewardIdx		= 0;
			rewardCount		= 0;
			
			rewardImageBGName	= string.Empty;
			rewardImageName		= string.Empty;

			isFirstReward = false;
			AleadyFirstReceived = false;
		}
	}
}
