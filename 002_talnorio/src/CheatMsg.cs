/*
 * Turns console commands into cheat messages on the UniRx global message broker, so listeners
 * elsewhere react without holding a reference to this component. SendCheatMsg matches the first
 * argument against command names, ignoring case. It then builds the matching nested message class
 * and publishes it; unknown commands publish nothing. The nested classes carry only the fields
 * their commands fill.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;

    public class CheatMsg : Singleton<CheatMsg>
    {
		#region CheatMsgClass
		/// <summary>
		/// Published without fields by both no-projectile commands.
		/// </summary>
		public class MsgCheat_NoProjectile
        {
        }
        /// <summary>
        /// teamColor is "all" or the second argument for MsgCheatNoDmg, and stays null when sent by
        /// MsgCheatNoMoveNoDmg.
        /// </summary>
        public class MsgCheat_NoDmg
        {
            public string teamColor;
        }
        public class MsgCheat_NoDie //죽지마(체력1서있기)
        {
            public string teamColor;
        }
		
		public class MsgCheat_ToggleStrategyDrag {
			public bool canDrag;
		}
		public class MsgCheat_TimerStop {
			
		}
        public class MsgCheat_KongouComeon
        {
        }
        /// <summary>
        /// In the three Off messages, active carries the raw flag from the second argument; what
        /// true means is left to the receivers.
        /// </summary>
        public class MsgCheat_Off3DChar
        {
            public bool active;
        }
        public class MsgCheat_Off3DEnv
        {
            public bool active;
        }
        public class MsgCheat_OffUI
        {
            public bool active;
        }
        public class MsgCheat_OffPostEffect
        {
        }
        #endregion

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }
        /// <summary>
        /// Needs at least one argument, since ConsoleArg[0] is read before any length check. The
        /// strategy-drag command and the three Off commands also index ConsoleArg[1] directly, and
        /// set their flag true only for the exact string "1", so "0", "true" or any other text
        /// gives false.
        /// </summary>
        public void SendCheatMsg(params string[] ConsoleArg)
        {
			if (ConsoleArg[0].Equals ("MsgCheatNoMoveNoDmg", System.StringComparison.OrdinalIgnoreCase)) {
				CheatMsg.MsgCheat_NoDmg msg = new CheatMsg.MsgCheat_NoDmg();
				MessageBroker.Default.Publish(msg);
				// Also switches path movement off, which is what separates this command from plain
				// MsgCheatNoDmg.
				MessageBroker.Default.Publish(new talnorio.Battle.ControllerPathMove.MsgToggle(){isOn = false});

			} else if (ConsoleArg[0].Equals ("MsgCheatToggleStrategyDrag", System.StringComparison.OrdinalIgnoreCase)) {
				CheatMsg.MsgCheat_ToggleStrategyDrag msg = new CheatMsg.MsgCheat_ToggleStrategyDrag();
				msg.canDrag = ConsoleArg[1] == "1" ? true : false;
				MessageBroker.Default.Publish(msg);
					
			} else if(ConsoleArg[0].Equals ("MsgCheatTimerStop", System.StringComparison.OrdinalIgnoreCase)) {
				CheatMsg.MsgCheat_TimerStop msg = new CheatMsg.MsgCheat_TimerStop();
				MessageBroker.Default.Publish(msg);
			} else if (ConsoleArg[0].Equals("MsgCheatNoProjectileNoMove", System.StringComparison.OrdinalIgnoreCase))
			{
				
				CheatMsg.MsgCheat_NoProjectile msg = new CheatMsg.MsgCheat_NoProjectile();
				MessageBroker.Default.Publish(msg);
				// Same extra path-move toggle as MsgCheatNoMoveNoDmg; MsgCheatNoProjectile below
				// sends only the projectile message.
				MessageBroker.Default.Publish(new talnorio.Battle.ControllerPathMove.MsgToggle(){isOn = false});

			}else if (ConsoleArg[0].Equals("MsgCheatNoProjectile", System.StringComparison.OrdinalIgnoreCase))
            {
                CheatMsg.MsgCheat_NoProjectile msg = new CheatMsg.MsgCheat_NoProjectile();
                MessageBroker.Default.Publish(msg);

            }else if (ConsoleArg[0].Equals("MsgCheatNoDmg", System.StringComparison.OrdinalIgnoreCase))
            {
                CheatMsg.MsgCheat_NoDmg msg = new CheatMsg.MsgCheat_NoDmg();
                // With no second argument the message targets every team through the string "all";
                // otherwise the second argument is passed through unchecked.
                if (ConsoleArg.Length == 1)
                {
                    msg.teamColor = "all";
                }else
                {
                    msg.teamColor = ConsoleArg[1];
                }
                MessageBroker.Default.Publish(msg);
            }else if (ConsoleArg[0].Equals("MsgCheatKongouComeon", System.StringComparison.OrdinalIgnoreCase))
            {
                CheatMsg.MsgCheat_KongouComeon msg = new CheatMsg.MsgCheat_KongouComeon();
                MessageBroker.Default.Publish(msg);
            }else if (ConsoleArg[0].Equals("MsgCheatOff3DChar", System.StringComparison.OrdinalIgnoreCase))
            {
                CheatMsg.MsgCheat_Off3DChar msg = new CheatMsg.MsgCheat_Off3DChar();
                msg.active =  ConsoleArg[1] == "1" ? true : false;
                MessageBroker.Default.Publish(msg);
            }else if (ConsoleArg[0].Equals("MsgCheatOff3DEnv", System.StringComparison.OrdinalIgnoreCase))
            {
                CheatMsg.MsgCheat_Off3DEnv msg = new CheatMsg.MsgCheat_Off3DEnv();
                msg.active = ConsoleArg[1] == "1" ? true : false;
                MessageBroker.Default.Publish(msg);
            }else if (ConsoleArg[0].Equals("MsgCheatOffUI", System.StringComparison.OrdinalIgnoreCase))
            {
                CheatMsg.MsgCheat_OffUI msg = new CheatMsg.MsgCheat_OffUI();
                msg.active = ConsoleArg[1] == "1" ? true : false;
                MessageBroker.Default.Publish(msg);
			}else if (ConsoleArg[0].Equals("MsgCheatOffPostEffect", System.StringComparison.OrdinalIgnoreCase))
			{
				CheatMsg.MsgCheat_OffPostEffect msg = new CheatMsg.MsgCheat_OffPostEffect();
				MessageBroker.Default.Publish(msg);
			}
        }
    }
