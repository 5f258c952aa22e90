/*
 * Popup for the kitchen storage upgrade, showing current and next capacity, the requirements for
 * the next level and a countdown while an upgrade runs. Opening it passes the base level, kitchen
 * level and upgrade end time to InitData. InitData reads three storage rows from the local
 * database, colours each requirement, and shows either the level-up button or a dim cover. While
 * endTime is nonzero, each Msg_RefreshTime tick updates the countdown. Once the countdown reaches
 * zero, server data is requested again and InitData runs with the new kitchen values. A successful
 * level-up request closes the popup and broadcasts the returned kitchen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UniRx;
using talnorio.Global.Util;
using static talnorio.Mainlobby.Dormitory;


namespace talnorio.Mainlobby
{
	/// <summary>
	/// The fields map in order to InitData's three parameters; a levelupEndTime of 0 means no
	/// upgrade is running.
	/// </summary>
	public class Msg_PopupOpen_KitchenLevelup
	{
		public long baseLevel, kitchenLevel;
		public long levelupEndTime;
	}

	public partial class Popup_KitchenLevelup : MonoBehaviour
	{
		#region - Define UI Object Name Field -
		/// <summary>
		/// As in the other popups, member order must match the children's order under this object,
		/// because InitUIObj fills the lists in traversal order.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_levelup,
            btn_p_cancel
		}
		private enum eUILabel
		{
			label_p_maxadd,
            label_p_maxnow,
            label_p_maxtotal,
            label_p_condition_baselevel,
            label_p_condition_currency,
            label_p_condition_minutetime,
            label_p_leveluptime
		}
		private enum eUIObj
		{
            obj_p_view,
            obj_p_leveluptime_title,
            obj_p_levelupdim
        }
        /// <summary>
        /// pgs_p_maxnow shows current capacity and pgs_p_maxadd next-level capacity, both as
        /// fractions of the highest level's capacity.
        /// </summary>
        private enum eUIProgress
        {
            pgs_p_maxnow,
            pgs_p_maxadd
        }
        private enum eUISprite
        {
            spr_p_condition_currency
        }
        #endregion - Define UI Object Name Field -
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        /// <summary>
        /// okColor marks a met requirement and noColor an unmet one; each component is a 0–255
        /// value divided by 255.
        /// </summary>
        private Color okColor = new Color(239.0f / 255.0f, 140.0f / 255.0f, 34.0f / 255.0f, 255.0f / 255.0f);
        private Color noColor = new Color(255.0f / 255.0f, 0, 0, 255.0f / 255.0f);
        
        /// <summary>
        /// A nonzero value starts the per-tick countdown in the Msg_RefreshTime handler. InitData
        /// sets it when an upgrade is running and clears it otherwise.
        /// </summary>
        long endTime;
        /// <summary>
        /// The last computed gap, written by both InitData and the tick handler.
        /// </summary>
        TimeSpan timeSpan;

        #region - Unity Function -
        void Awake( )
        {
            InitUIObj( ); TreatBtnClick( );

            // Runs on every refresh tick but does work only while endTime is nonzero.
            MessageBroker.Default.Receive<Msg_RefreshTime>( )
                .TakeUntilDestroy( this )
                .Subscribe( _x =>
                {
                    if( endTime != 0 )
                    {
                        // The gap between endTime and the server's local time, as computed by
                        // GetGapTime.
                        timeSpan = MainLobbyUtilManager.Instance.GetGapTime( endTime, scene_mainlobby.Instance.GServerLocalTime );
                        if( timeSpan.TotalSeconds <= 0 )
                        {
                            // At zero or below, fresh server data is requested. The callback
                            // reruns InitData with the base page manager's levels and kitchen end
                            // time, which resets endTime to 0 if the new end time is 0, and then
                            // broadcasts the kitchen.
                            scene_mainlobby.Instance.packetManager.Base_Request_ServerData( ( ) =>
                                {
                                    Page_Base_Manager pageBaseManager = scene_mainlobby.Instance.GetPageManager( PageName.Base ) as Page_Base_Manager;
                                    InitData( pageBaseManager.BaseLevel, pageBaseManager.ServerDormitory.kitchen.level, pageBaseManager.ServerDormitory.kitchen.extension_end_time );
                                    var msgServerUpdate = new Msg_Server_KitchenUpdate( ) { kitchen = pageBaseManager.ServerDormitory.kitchen };
                                    MessageBroker.Default.Publish( msgServerUpdate );
                                } );
                        }
                        // The label is written on every active tick, including the tick on which
                        // the server request is sent.
                        listLabel[ ( int )eUILabel.label_p_leveluptime ].text = MainLobbyUtilManager.Instance.GetTimeSpanToTimeString_D2( timeSpan );
                    }
                } );

            // Populates the popup from the message before the view is shown.
            MessageBroker.Default.Receive<Msg_PopupOpen_KitchenLevelup>( )
                .TakeUntilDestroy( this )
                .Subscribe( _x =>
                {
                    InitData( _x.baseLevel, _x.kitchenLevel, _x.levelupEndTime );
                    listObj[ ( int )eUIObj.obj_p_view ].SetActive( true );
                } );

            MessageBroker.Default.Receive<Msg_CloseAllBasePopup>( )
                .TakeUntilDestroy( this )
                .Subscribe( _x =>
                {
                    listObj[ ( int )eUIObj.obj_p_view ].SetActive( false );
                } );
        }
		#endregion - Unity Function -

		#region - Function -
        private void InitData( long _BaseLevel, long _KitchenLevel, long _LevelupEndTime )
        {
            // Sets the countdown label to a zero time before the rest of the refresh.
            listLabel[ ( int )eUILabel.label_p_leveluptime ].text = MainLobbyUtilManager.Instance.GetMillisecondToTimeString_D2( 0 );

            // Three reads: food_max for the current level, the full row for the next level, and
            // food_max of the highest level.
            string queryText = "select food_max from foodstorage_info where storage_level =" + _KitchenLevel;
            string queryTextNext = "select base_level, currency_type, currency_price, time, food_max from foodstorage_info where storage_level =" + ( _KitchenLevel + 1 );
            string queryTextMax = "select food_max from foodstorage_info order by storage_level desc limit 1";

            // Columns come back in select order, so listNext[0] is the required base level, [1]
            // the currency type, [2] the price, [3] the time and [4] the next food_max.
            List<int> list = new List<int>();
            SQLMainLobbyQuery.GetSQLData( queryText, ref list );
            List<int> listNext = new List<int>( );
            SQLMainLobbyQuery.GetSQLData( queryTextNext, ref listNext );
            List<int> listMax = new List<int>( );
            SQLMainLobbyQuery.GetSQLData( queryTextMax, ref listMax );

            // For example, current 200, next 300 and highest 1000 give bars of 0.2 and 0.3, with
            // labels "+100", "200" and "1000".
            listProgressBar[ ( int )eUIProgress.pgs_p_maxnow ].value = ( ( float )list[ 0 ] / ( float )listMax[ 0 ] );
            listProgressBar[ ( int )eUIProgress.pgs_p_maxadd ].value = ( ( float )listNext[ 4 ] / ( float )listMax[ 0 ] );

            listLabel[ ( int )eUILabel.label_p_maxadd ].text = "+" + ( listNext[ 4 ] - list[ 0 ] ).ToString( );
            listLabel[ ( int )eUILabel.label_p_maxnow ].text = list[ 0 ].ToString( );
            listLabel[ ( int )eUILabel.label_p_maxtotal ].text = listMax[ 0 ].ToString( );
            
            // Each flag becomes true when its requirement is not met, or when an upgrade is
            // already running; any true flag hides the level-up button.
            bool isPass_Base = false;
            bool isPass_Currency = false;
            bool isPass_ExtensionTime = false;
            // BaseLevel
            listLabel[(int)eUILabel.label_p_condition_baselevel].text = listNext[ 0 ].ToString( );
            // A base level below the next level's requirement turns the label red.
            if( _BaseLevel < listNext[ 0 ]) { isPass_Base = true; listLabel[ ( int )eUILabel.label_p_condition_baselevel ].color = noColor; }
            else { listLabel[ ( int )eUILabel.label_p_condition_baselevel ].color = okColor; }

            // Condition Currency
            queryText = "select img from currency_info where idx=" + listNext[ 1 ];
            // The icon of the next level's currency, looked up by its type.
            listSprite[ ( int )eUISprite.spr_p_condition_currency ].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString( queryText );
            listLabel[ ( int )eUILabel.label_p_condition_currency ].text = listNext[ 2 ].ToString( );
            // The balance is picked by currency type: 100 diamond, 101 gold, 102 nanomaterial. Any
            // other type leaves 0, so any positive price counts as unaffordable.
            int currency = 0;
            switch( listNext[ 1 ] )
            {
            case 100:
                currency = ( int )scene_mainlobby.Instance.server_finance.diamond;
                break;
            case 101:
                currency = ( int )scene_mainlobby.Instance.server_finance.gold;
                break;
            case 102:
                currency = ( int )scene_mainlobby.Instance.server_finance.nanomaterial;
                break;
            default:
                break;
            }
            // A balance short of the price turns the price label red.
            if( currency < listNext[ 2 ] ) { isPass_Currency = true; listLabel[ ( int )eUILabel.label_p_condition_currency ].color = noColor; }
            else { listLabel[ ( int )eUILabel.label_p_condition_currency ].color = okColor; }

            // Condition ExtensionTime
            listLabel[ ( int )eUILabel.label_p_condition_minutetime ].text = listNext[ 3 ].ToString( );
            // A zero end time means no upgrade is running. The countdown stops on the next tick,
            // and its label and title are hidden.
            if( _LevelupEndTime == 0 ) { endTime = 0; listLabel[ ( int )eUILabel.label_p_leveluptime ].gameObject.SetActive(false); listObj[ ( int )eUIObj.obj_p_leveluptime_title ].SetActive( false ); }
            else
            {
                endTime = _LevelupEndTime;
                // A running upgrade also blocks starting another one.
                isPass_ExtensionTime = true;
                listLabel[ ( int )eUILabel.label_p_leveluptime ].gameObject.SetActive(true);
                listObj[ ( int )eUIObj.obj_p_leveluptime_title ].SetActive( true );

                // Shows the remaining time at once instead of waiting for the next tick.
                timeSpan = MainLobbyUtilManager.Instance.GetGapTime( endTime, scene_mainlobby.Instance.GServerLocalTime );
                listLabel[ ( int )eUILabel.label_p_leveluptime ].text = MainLobbyUtilManager.Instance.GetTimeSpanToTimeString_D2( timeSpan );
            }

            // The dim cover and the level-up button are toggled as opposites, so exactly one of
            // them is visible.
            if( isPass_Base == true || isPass_Currency == true || isPass_ExtensionTime == true )
            {
                listObj[ ( int )eUIObj.obj_p_levelupdim ].SetActive( true );
                listBtn[ ( int )eUIBtn.btn_p_levelup ].gameObject.SetActive( false );
            }
            else
            {
                listObj[ ( int )eUIObj.obj_p_levelupdim ].SetActive( false );
                listBtn[ ( int )eUIBtn.btn_p_levelup ].gameObject.SetActive( true );
            }
        }

        #endregion - Function -

        #region - Treat -

        /// <summary>
        /// Same prefix gathering as in the food-buy popup; clearing first makes repeated calls
        /// rebuild the lists.
        /// </summary>
        void InitUIObj()
		{
			var objChilds = gameObject.Descendants( ).Where( x => x.name.StartsWith( "btn_p_" ) ||
				x.name.StartsWith( "label_p_" ) ||
				x.name.StartsWith( "obj_p_" ) ||
                x.name.StartsWith( "spr_p_" ) ||
                x.name.StartsWith( "tex_p" ) ||
                x.name.StartsWith( "pgs_p_" )
			);
			// The lists are cleared before the hierarchy walk so indexes start from zero.
			listBtn.Clear( ); listLabel.Clear( ); listObj.Clear( ); listSprite.Clear( ); listProgressBar.Clear( ); listTexture.Clear( );
			
			foreach( var v in objChilds )
			{
				if( v.name.StartsWith( "btn_p_" ) )
				{
					if( v.name != ( ( eUIBtn )listBtn.Count ).ToString( ) )
					{
					}
					
					// The entry is added even without a component, keeping later positions aligned
					// with eUIBtn.
					UIButton btn = v.GetComponent<UIButton>( );
					listBtn.Add( btn );
				}
				else if( v.name.StartsWith( "label_p_" ) )
				{
					if( v.name != ( ( eUILabel )listLabel.Count ).ToString( ) )
					{
					}
					
					UILabel lb = v.GetComponent<UILabel>( );
					listLabel.Add( lb );
				}
                else if( v.name.StartsWith( "obj_p_" ) )
                {
                    if( v.name != ( ( eUIObj )listObj.Count ).ToString( ) )
                    {
                    }

                    GameObject obj = v;
                    listObj.Add( obj );
                }
                else if( v.name.StartsWith( "spr_p_" ) )
                {
                    if( v.name != ( ( eUISprite )listSprite.Count ).ToString( ) )
                    {
                    }

                    UISprite spr = v.GetComponent<UISprite>( );
                    listSprite.Add( spr );
                }
                else if( v.name.StartsWith( "tex_p" ) )
                {
                    if( v.name != ( ( eUITexture )listTexture.Count ).ToString( ) )
                    {
                    }

                    UITexture tex = v.GetComponent<UITexture>( );
                    listTexture.Add( tex );
                }
                else if( v.name.StartsWith( "pgs_p_" ) )
                {
                    if( v.name != ( ( eUIProgress )listProgressBar.Count ).ToString( ) )
                    {
                    }

                    UIProgressBar pgs = v.GetComponent<UIProgressBar>( );
                    listProgressBar.Add( pgs );
                }
			}
		}

		void TreatBtnClick( )
		{
			// Both handlers are throttled to the first click in each 0.5-second window.
			listBtn[ ( int )eUIBtn.btn_p_cancel ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
				.Subscribe( _x =>
                {
                    listObj[ ( int )eUIObj.obj_p_view ].SetActive( false );
                });

            listBtn[ ( int )eUIBtn.btn_p_levelup ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
                .Subscribe( _x =>
                {
                    // The view closes only inside the callback, and the kitchen returned by the
                    // request is broadcast as Msg_Server_KitchenUpdate.
                    scene_mainlobby.Instance.packetManager.Base_Request_KitchenLevelup( ( _Kitchen ) =>
                        {
                            listObj[ ( int )eUIObj.obj_p_view ].SetActive( false );
                            var msgServerUpdate = new Msg_Server_KitchenUpdate( ) { kitchen = _Kitchen };
                            MessageBroker.Default.Publish( msgServerUpdate );
                        } );
                } );
        }
		#endregion - Treat -
	}
}
