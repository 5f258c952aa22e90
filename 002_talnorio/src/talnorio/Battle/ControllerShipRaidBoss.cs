/*
 * Drives a raid boss from data tables. Awake fixes it as a live red-team boss at the base position
 * and routes broker damage and destroy messages for its UID into the base ship logic. Once the
 * tactics timer plays, every raid_boss_pattern row arms a trigger. Fired triggers push their
 * pattern into currLaunchQ, and each frame Update launches the lowest priority number queued and
 * drops the rest. A super_gravity launch sets isSpecialSkillUsed, after which queued patterns are
 * discarded.
 */
using TALNORIO.SQLQuery;
namespace talnorio.Battle
{
	public class ControllerShipRaidBoss : ControllerShip
	{
		public int currphase;
		public bool isSpecialSkillUsed;
		/// <summary>
		/// Every loaded pattern keyed by its idx column, so idx values must be unique:
		/// Dictionary.Add throws on a key already present.
		/// </summary>
		private System.Collections.Generic.Dictionary<int, ControllerShipRaidBoss.record_pattern> dic = new System.Collections.Generic.Dictionary<int, ControllerShipRaidBoss.record_pattern>();
		private System.Collections.Generic.List<ControllerShipRaidBoss.record_pattern> currLaunchQ = new System.Collections.Generic.List<ControllerShipRaidBoss.record_pattern>();

		protected override void Awake()
		{
			this.eState = ControllerShip.eSTATE.NONE;
			this.Node_Controllers = base.transform.Find("Node_Controllers");
			this.Node_FX = base.transform.Find("Node_FX");
			this.Node_ModelData = base.transform.Find("Node_ModelData");
			this.ToggleOffClipPlane();
			this.myTeam = scene_battle.Team.RED;
			this.Position = BattleData.Position.BASE;
			this.eType = ControllerShip.eTYPE.RAIDBOSS;
			this.eState = ControllerShip.eSTATE.LIVE;
			// Both subscriptions end when this component is destroyed and pass only messages whose
			// target UID is this ship's, so one broker serves every ship.
			UniRx.ObservableExtensions.Subscribe<ControllerShip.MsgDamage>(UniRx.Observable.Where<ControllerShip.MsgDamage>(UniRx.Observable.TakeUntilDestroy<ControllerShip.MsgDamage>(UniRx.MessageBroker.Default.Receive<ControllerShip.MsgDamage>(), this), (ControllerShip.MsgDamage _x) => _x.ToShipUID == this.UID), delegate(ControllerShip.MsgDamage _x)
			{
				base.Damage(_x);
			});
			UniRx.ObservableExtensions.Subscribe<ControllerShip.MsgOnDestroy>(UniRx.Observable.Where<ControllerShip.MsgOnDestroy>(UniRx.Observable.TakeUntilDestroy<ControllerShip.MsgOnDestroy>(UniRx.MessageBroker.Default.Receive<ControllerShip.MsgOnDestroy>(), this), (ControllerShip.MsgOnDestroy _x) => _x.ShipUID == this.UID), delegate(ControllerShip.MsgOnDestroy _x)
			{
				base.CheckFinishCondition();
			});
		}

		private System.Collections.IEnumerator Start()
		{
			// Phase of the current stage, read from raid_boss_info by stage index; OnReserve
			// compares each pattern's phase with it.
			int idx = Singleton<StrToTacData>.Instance.rootData.Value<int>("stage_idx");
			this.currphase = SelectQR.QRFirst_int("raid_phase", "raid_boss_info", new object[] { "idx=" + idx });
			this.InitColor();
			this.glowColor = new UnityEngine.Color32(139, 38, byte.MaxValue, byte.MaxValue);
			this.decalColor = new UnityEngine.Color32(221, 178, byte.MaxValue, byte.MaxValue);
			// Subscribing only after currphase is set lets the phase filter in OnReserve see the
			// stage's phase; every MsgPlay received runs InitAiPattern.
			UniRx.ObservableExtensions.Subscribe<talnorio.Battle.UI.ControllerTacticsTimer.MsgPlay>(UniRx.Observable.TakeUntilDestroy<talnorio.Battle.UI.ControllerTacticsTimer.MsgPlay>(UniRx.MessageBroker.Default.Receive<talnorio.Battle.UI.ControllerTacticsTimer.MsgPlay>(), this), delegate(talnorio.Battle.UI.ControllerTacticsTimer.MsgPlay _x)
			{
				this.InitAiPattern();
			});
			// Polls once per frame, so the HP bar message is published only after the scene
			// reaches UIVIEW_COLPLETE.
			while (scene_battle.Instance.STATUS != scene_battle.Status.UIVIEW_COLPLETE)
			{
				yield return null;
			}
			UniRx.MessageBroker.Default.Publish<talnorio.Battle.UI.ControllerHPBar.MsgHPBar>(new talnorio.Battle.UI.ControllerHPBar.MsgHPBar
			{
				ShipUID = this.UID,
				MAXHP = this.MAXHP,
				HP = this.HP
			});
			yield return null;
		}

		/// <summary>
		/// Reads every raid_boss_pattern row through the shared SQLiteQuery_fast cursor into dic,
		/// then lets each pattern arm its trigger via OnReserve before Release closes the query.
		/// Rows of other phases are loaded too; OnReserve skips them.
		/// </summary>
		private void InitAiPattern()
		{
			string sql = "select * from raid_boss_pattern";
			SQLiteQuery_fast.QR(Singleton<SqliteDBMgr>.Instance.dbHandle, sql);
			while (SQLiteQuery_fast.Step())
			{
				ControllerShipRaidBoss.record_pattern record_pattern = new ControllerShipRaidBoss.record_pattern();
				record_pattern.raidBoss = this;
				record_pattern.priority = SQLiteQuery_fast.GetInteger("priority");
				record_pattern.phase = SQLiteQuery_fast.GetInteger("phase");
				record_pattern.run_condition = SQLiteQuery_fast.GetInteger("run_condition");
				record_pattern.run_condition_value = SQLiteQuery_fast.GetInteger("run_condition_value");
				record_pattern.run_interval = SQLiteQuery_fast.GetInteger("run_interval");
				record_pattern.target = SQLiteQuery_fast.GetInteger("target");
				record_pattern.attack_type = SQLiteQuery_fast.GetString("attack_type");
				record_pattern.attack_count = SQLiteQuery_fast.GetInteger("attack_count");
				record_pattern.attack_interval = SQLiteQuery_fast.GetInteger("attack_interval");
				record_pattern.attack_damage = SQLiteQuery_fast.GetInteger("attack_damage");
				int integer = SQLiteQuery_fast.GetInteger("idx");
				this.dic.Add(integer, record_pattern);
			}
			foreach (System.Collections.Generic.KeyValuePair<int, ControllerShipRaidBoss.record_pattern> keyValuePair in this.dic)
			{
				keyValuePair.Value.OnReserve();
			}
			SQLiteQuery_fast.Release();
		}

		public void AddLunchQ(ControllerShipRaidBoss.record_pattern tmp)
		{
			this.currLaunchQ.Add(tmp);
		}

		/// <summary>
		/// Orders the queue by ascending priority, so a smaller number wins, and OrderBy is stable,
		/// so ties keep queue order. Example: queued priorities 3, 1, 2 give [1, 2, 3], and the
		/// priority-1 pattern launches. Returns null for an empty queue.
		/// </summary>
		private ControllerShipRaidBoss.record_pattern[] GetHighPrioritySorted()
		{
			if (this.currLaunchQ.Count == 0)
			{
				return null;
			}
			return System.Linq.Enumerable.ToArray<ControllerShipRaidBoss.record_pattern>(System.Linq.Enumerable.OrderBy<ControllerShipRaidBoss.record_pattern, int>(this.currLaunchQ, (ControllerShipRaidBoss.record_pattern _x) => _x.priority));
		}

		/// <summary>
		/// Runs every frame from Update. Once a special skill is used, queued patterns are dropped
		/// unlaunched. Otherwise only the first sorted pattern launches and the queue is cleared,
		/// so triggers firing in the same frame compete and the others are lost.
		/// </summary>
		private void OnLaunch()
		{
			if (this.isSpecialSkillUsed)
			{
				this.currLaunchQ.Clear();
				return;
			}
			ControllerShipRaidBoss.record_pattern[] highPrioritySorted = this.GetHighPrioritySorted();
			if (highPrioritySorted == null)
			{
				return;
			}
			highPrioritySorted[0].OnLaunch();
			this.currLaunchQ.Clear();
			UniRx.ObservableExtensions.Subscribe<long>(UniRx.Observable.Timer(System.TimeSpan.FromSeconds(2.0)), delegate(long _x)
			{
				this.OnDamageToShip();
			});
		}

		public void OnDamageToShip()
		{
		}

		/// <summary>
		/// Publishes one shoot message from this ship to its current TargetShip, with the skill
		/// type, forced damage, and totalCount as TotalFireIndex.
		/// </summary>
		public void LaunchProjectile(talnorio.Battle.Skill.SkillBase.SkillType skt, int attkdmg, int totalCount, int exactCount)
		{
			UniRx.MessageBroker.Default.Publish<NodeTurretProjectile.MsgShoot>(new NodeTurretProjectile.MsgShoot
			{
				FromShipUID = this.UID,
				ToShipUID = this.TargetShip.UID,
				SkillType = skt,
				ForceDMG = attkdmg,
				TotalFireIndex = totalCount
			});
		}

		/// <summary>
		/// Scales totalCount by min(100, totalCount - TargetShip.Avoid) percent and truncates
		/// toward zero. Example: totalCount 10 and Avoid 3 give 10 * 7 / 100 = 0.7, returned as 0.
		/// </summary>
		public int GetExactFireIndex(talnorio.Battle.Skill.SkillBase.SkillType skt, int totalCount)
		{
			int num = totalCount;
			int avoid = this.TargetShip.Avoid;
			return (int)((float)totalCount * ((float)System.Math.Min(100, num - avoid) / 100f));
		}

		private void Update()
		{
			this.OnLaunch();
		}

		/// <summary>
		/// One raid_boss_pattern row plus a back reference to its boss; OnReserve arms the trigger
		/// chosen by run_condition, and OnLaunch fires the attack named by attack_type.
		/// </summary>
		public class record_pattern
		{
			public int priority;
			public int phase;
			public int run_condition;
			public int run_condition_value;
			public int run_interval;
			public int target;
			public string attack_type;
			public int attack_count;
			public int attack_interval;
			public int attack_damage;
			public ControllerShipRaidBoss.record_pattern.eProjectileMODE mode;
			public ControllerShipRaidBoss raidBoss;
			public bool isSkip;
			private System.IDisposable idis_run_condition3;

			/// <summary>
			/// Condition 1 is one-shot: it waits one second, then run_interval milliseconds more,
			/// and queues the pattern only if the battle is then in PLAYBATTLE.
			/// </summary>
			private void proc_run_condition1()
			{
				UniRx.ObservableExtensions.Subscribe<long>(UniRx.Observable.Timer(System.TimeSpan.FromMilliseconds(1000.0)), delegate(long _xx)
				{
					UniRx.ObservableExtensions.Subscribe<long>(UniRx.Observable.Timer(System.TimeSpan.FromMilliseconds((double)this.run_interval)), delegate(long _x)
					{
						if (scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE)
						{
							this.raidBoss.AddLunchQ(this);
						}
					});
				});
			}

			/// <summary>
			/// Condition 2 repeats every run_interval milliseconds until the boss object is
			/// destroyed, queuing the pattern on each tick that falls in PLAYBATTLE.
			/// </summary>
			private void proc_run_condition2()
			{
				UniRx.ObservableExtensions.Subscribe<long>(UniRx.Observable.TakeUntilDestroy<long>(UniRx.Observable.Interval(System.TimeSpan.FromMilliseconds((double)this.run_interval)), this.raidBoss.gameObject), delegate(long _x)
				{
					if (scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE)
					{
						this.raidBoss.AddLunchQ(this);
					}
				});
			}

			/// <summary>
			/// Condition 3 is a one-shot HP threshold of run_condition_value percent. If HP is
			/// already below it when armed, nothing is watched. Otherwise HP is sampled each Update
			/// frame, and the first value at or below the threshold queues the pattern and disposes
			/// the watch. Example: MAXHP 1000 and value 40 fire once HP reaches 400.
			/// </summary>
			private void proc_run_condition3()
			{
				float hpRate = (float)this.raidBoss.HP / (float)this.raidBoss.MAXHP;
				float conditionRate = (float)this.run_condition_value / 100f;
				if (hpRate < conditionRate)
				{
					return;
				}
				this.idis_run_condition3 = UniRx.ObservableExtensions.Subscribe<int>(UniRx.Observable.Where<int>(UniRx.ObserveExtensions.ObserveEveryValueChanged<UnityEngine.GameObject, int>(this.raidBoss.gameObject, (UnityEngine.GameObject _x) => this.raidBoss.HP, UniRx.FrameCountType.Update, false), (int _x) => (float)_x / (float)this.raidBoss.MAXHP <= (float)this.run_condition_value / 100f), delegate(int _x)
				{
					if (scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE)
					{
						this.raidBoss.AddLunchQ(this);
					}
					if (this.idis_run_condition3 != null)
					{
						this.idis_run_condition3.Dispose();
						this.idis_run_condition3 = null;
					}
				});
			}

			/// <summary>
			/// The watched value is the boss object itself, filtered by the same HP-percentage test
			/// as condition 3; each value that passes starts a run_interval timer that queues the
			/// pattern during PLAYBATTLE.
			/// </summary>
			private void proc_run_condition4()
			{
				UniRx.ObservableExtensions.Subscribe<ControllerShipRaidBoss>(UniRx.Observable.Where<ControllerShipRaidBoss>(UniRx.ObserveExtensions.ObserveEveryValueChanged<UnityEngine.GameObject, ControllerShipRaidBoss>(this.raidBoss.gameObject, (UnityEngine.GameObject _x) => this.raidBoss, UniRx.FrameCountType.Update, false), (ControllerShipRaidBoss _x) => (float)_x.HP / (float)_x.MAXHP <= (float)this.run_condition_value / 100f), delegate(ControllerShipRaidBoss _x)
				{
					UniRx.ObservableExtensions.Subscribe<long>(UniRx.Observable.Timer(System.TimeSpan.FromMilliseconds((double)this.run_interval)), delegate(long _xx)
					{
						if (scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE)
						{
							this.raidBoss.AddLunchQ(this);
						}
					});
				});
			}

			/// <summary>
			/// Phase 0 arms the pattern in every phase; any other phase must equal the boss's
			/// currphase. A run_condition outside 1 to 4 arms nothing, so that pattern never
			/// launches.
			/// </summary>
			public void OnReserve()
			{
				if (this.phase != 0 && this.phase != this.raidBoss.currphase)
				{
					return;
				}
				switch (this.run_condition)
				{
				case 1:
					this.proc_run_condition1();
					break;
				case 2:
					this.proc_run_condition2();
					break;
				case 3:
					this.proc_run_condition3();
					break;
				case 4:
					this.proc_run_condition4();
					break;
				}
			}

			/// <summary>
			/// exactCount is attack_count truncated, raised to 1 when zero. Missile, laser and
			/// cannon fire through LaunchProjectile. super_gravity blocks all further launches,
			/// spawns the boss effect named in raid_boss_info, and destroys it and forces the raid
			/// result after ShowSpecialSkill's duration. Any other attack_type does nothing.
			/// </summary>
			public void OnLaunch()
			{
				int exactCount = (int)((float)this.attack_count / 1f);
				exactCount = ((exactCount == 0) ? 1 : exactCount);
				switch (this.attack_type)
				{
				case "attack_missile":
					this.raidBoss.LaunchProjectile(talnorio.Battle.Skill.SkillBase.SkillType.MISSILE, this.attack_damage, this.attack_count, exactCount);
					break;
				case "attack_laser":
					this.raidBoss.LaunchProjectile(talnorio.Battle.Skill.SkillBase.SkillType.LASER, this.attack_damage, this.attack_count, exactCount);
					break;
				case "attack_cannon":
					this.raidBoss.LaunchProjectile(talnorio.Battle.Skill.SkillBase.SkillType.CANNON, this.attack_damage, this.attack_count, exactCount);
					break;
				case "super_gravity":
				{
					this.raidBoss.isSpecialSkillUsed = true;
					string resPath = SelectQR.QRFirst_string("boss_sugra", "raid_boss_info", new object[] { "idx=" + this.raidBoss.idx });
					UnityEngine.GameObject goSpecial = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy<UnityEngine.GameObject>(resPath);
					float duration = scene_battle.Instance.ShowSpecialSkill(this.raidBoss, goSpecial);
					UniRx.ObservableExtensions.Subscribe<long>(UniRx.Observable.Timer(System.TimeSpan.FromSeconds((double)duration)), delegate(long _x)
					{
						UnityEngine.Object.Destroy(goSpecial);
						scene_battle.Instance.ForceCallResultForRaid();
					});
					break;
				}
				}
			}

			public enum eProjectileMODE
			{
				RESEVERD,
				LAUNCHED,
				DAMAGED
			}
		}
	}
}
