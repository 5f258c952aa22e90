/*
 * Popup that lets the player pick how many units of one food to buy, then sends the purchase.
 * Awake gathers the named child widgets into lists, one list per kind of widget, wires the buttons
 * and subscribes to broker messages. An open message stores the food index and the owned count,
 * and ShowFoodInfo then reads the food row from the local database, picks the matching balance and
 * resets the quantity to one. The step buttons go through AddFood, which keeps the quantity under
 * the 999 holding cap and within the balance. The OK button repeats those checks before it sends
 * the purchase request. buyCount, perPrice and myMoney are set by ShowFoodInfo and read by AddFood
 * and the OK handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UniRx;
using talnorio.Global.Util;
using talnorio.Global.UI;


namespace talnorio.Mainlobby
{
	public partial class Popup_KitchenFoodBuy : MonoBehaviour
	{
		#region - Define UI Object Name Field -
		/// <summary>
		/// Member order must match the order in which btn_p_ children appear under this object.
		/// InitUIObj adds buttons in traversal order, and the handlers index listBtn by casting
		/// these members.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_minus1,
			btn_p_plus1,
			btn_p_plus10,
			btn_p_minus10,
			btn_p_cancel,
			btn_p_ok,
			btn_p_no
		}
		/// <summary>
		/// ShowFoodInfo indexes listLabel with the literals 0 to 3, so it relies on this order:
		/// name, info, quantity, price.
		/// </summary>
		private enum eUILabel
		{
			label_p_foodname,
			label_p_info,
			label_p_buynum,
			label_p_price
		}
		private enum eUIObj
		{
			obj_p_view
		}
		public enum eUITexture
		{
			tex_p_food,
		}
		private enum eUISprite
		{
			spr_p_currency
		}
		#endregion - Define UI Object Name Field -
		/// <summary>
		/// Filled by InitUIObj; each list holds the components of one name prefix, in hierarchy
		/// order.
		/// </summary>
		private List<UIButton> listBtn = new List<UIButton>();
		private List<UILabel> listLabel = new List<UILabel>();
		private List<GameObject> listObj = new List<GameObject>();
		private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
		/// <summary>
		/// 전달받은 아이템 인덱스
		/// </summary>
        long foodIdx;
		/// <summary>
		/// 현재 가지고 있는 식자재 숫자
		/// </summary>
        int haveCount;
        /// <summary>
		/// 현재 구매하려는 식자재 숫자
		/// </summary>
        int buyCount;
        /// <summary>
		/// 식자재 하나의 가격
		/// </summary>
        int perPrice;
        /// <summary>
		/// 구매하려는 식자재 가격
		/// </summary>
        int totPrice;
        /// <summary>
		/// 내가 가진 돈
		/// </summary>
        int myMoney;
        /// <summary>
		/// 식자재의 가격 타입
		/// </summary>
        int currencyType;

		#region - Unity Function -
		void Awake( )
		{
			// InitUIObj has to run first because TreatBtnClick indexes listBtn, which InitUIObj
			// fills.
			InitUIObj( ); TreatBtnClick( );

            // Opening the popup stores the food index and owned count, refreshes the contents,
            // then shows the view; the subscription ends when this component is destroyed.
            MessageBroker.Default.Receive<Msg_PopupOpen_KitchenFoodBuy>( )
                .TakeUntilDestroy( this )
                .Subscribe( _x =>
                {
                    foodIdx = _x.idx;
                    haveCount = _x.count;

                    ShowFoodInfo( );
                    listObj[ ( int )eUIObj.obj_p_view ].SetActive( true );
                } );

            // Any request to close all base popups hides this one too.
            MessageBroker.Default.Receive<Msg_CloseAllBasePopup>( )
                .TakeUntilDestroy( this )
                .Subscribe( _x =>
                {
                    listObj[ ( int )eUIObj.obj_p_view ].SetActive( false );
                } );
		}
		#endregion - Unity Function -

		#region - Function -
        /// <summary>
        /// 전달받은 아이템 정보 채우기
        /// </summary>
		private void ShowFoodInfo(  )
        {
            // Columns come back in select order, so listString[0] is the name, [1] the
            // description, [2] the currency type, [3] the unit price and [4] the texture path.
            string queryText = "select name, description, currency_type, currency_price, food_image_texture from food_info where idx = " + foodIdx;
            List<string> listString = new List<string>( );
            SQLMainLobbyQuery.GetSQLData( queryText, ref listString );
            
            // currencyType is kept so ShowMoneyOverToast can later look up the currency's name.
            currencyType = SQLMainLobbyQuery.StringToInt( listString[ 2 ] );
            // The balance stays 0 for any currency type other than 100, 101 or 102, so every
            // positive total is then refused.
            myMoney = 0;

            switch( currencyType )
            {
            case 100:
                // Each balance is cast to int before it is compared with prices.
                myMoney = ( int )scene_mainlobby.Instance.server_finance.diamond;
                break;
            case 101:
                myMoney = ( int )scene_mainlobby.Instance.server_finance.gold;
                break;
            case 102:
                myMoney = ( int )scene_mainlobby.Instance.server_finance.nanomaterial;
                break;
            default:
                break;
            }

            // Name and description both go through LocalizeGet with the food_text argument.
            listLabel[ 0 ].text = SQLMainLobbyQuery.LocalizeGet( listString[ 0 ], "food_text" );
            listLabel[ 1 ].text = SQLMainLobbyQuery.LocalizeGet( listString[ 1 ], "food_text" );
            // The quantity restarts at one on every open, and totPrice is set to one unit price
            // below to match.
            buyCount = 1;
            listLabel[ 2 ].text = buyCount.ToString( );
            // The food picture is loaded through ResMgr by the path stored in the row.
            listTexture[ 0 ].mainTexture = ( Texture )Singleton<ResMgr>.Instance.Refrence( listString[ 4 ], typeof( Texture ) );

            // The currency icon's sprite name is looked up by the currency type as it came from
            // the row.
            queryText = "select img from currency_info where idx=" + listString[ 2 ];
            listSprite[ 0 ].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString( queryText );

            // perPrice is read by AddFood and the OK handler for every limit check.
            perPrice = SQLMainLobbyQuery.StringToInt( listString[ 3 ] );
            totPrice = perPrice;
            
            listLabel[ 3 ].text = totPrice.ToString( );
        }

		/// <summary>
		/// 식상품 구매 숫자 변경
		/// </summary>
		/// <param name="_AddNum">더해질 숫자</param>
        private void AddFood( int _AddNum )
        {
            // 구매 숫자가 0인 상태에서 마이너스하면 이벤트 종료하기
            if( buyCount + _AddNum < 0 ) { return; }

            // 구매 숫자 더했을 때 최대범위를 넘어서 갈 경우 막기
            if( haveCount + buyCount + _AddNum >= 999 ) { ShowMaxOverToast( ); return; }

            // 구매 비용 더했을 때 보유비용을 넘어서 갈 경우 막기
            if( ( buyCount + _AddNum ) * perPrice > myMoney ) { ShowMoneyOverToast( ); return; }

            // Reached only when all three checks pass. For example, haveCount 990, buyCount 5 and
            // +10 gives 1005 and is refused at the cap. With perPrice 30 and myMoney 100, going
            // from 3 to 4 gives 120 and is refused for money. Because the cap test uses >=,
            // haveCount + buyCount never goes above 998, while the quantity can drop to 0.
            buyCount += _AddNum;
            // The total is recomputed from the quantity rather than adjusted by the step, so it
            // always equals buyCount × perPrice.
            totPrice = buyCount * perPrice;

            listLabel[ 2 ].text = buyCount.ToString( );
            listLabel[ 3 ].text = totPrice.ToString( );
        }

		/// <summary>
		/// 최대 수량 초과시 토스트 띄우기
		/// </summary>
        private void ShowMaxOverToast( )
        {
            // Publishes the localized ui_1205 text as a notice message for whatever listens to
            // show it.
            var msgNotice = new Msg_PopupOpen_MsgNotice( ) { msg = Localization.Get( "ui_1205" ) };
            MessageBroker.Default.Publish( msgNotice );
        }

		/// <summary>
		/// 결제 비용 초과시 토스트 띄우기
		/// </summary>
        private void ShowMoneyOverToast( )
        {
            // Selects the column named after the current language from currency_text, joined to
            // currency_info where code equals name, for the row whose idx is this popup's currency
            // type.
            string queryTest = "select " + Localization.language + " from currency_text inner join currency_info on currency_text.code = currency_info.name where currency_info.idx = '" + currencyType + "'";
            string currencyName = SQLMainLobbyQuery.GetSQLData_One_ToString( queryTest );
            
            // The ui_1212 text from ui_text, with the currency name substituted in.
            var msg = MainLobbyUtilManager.Instance.GetReplaceString( "ui_1212", "ui_text", new string[] { currencyName } );

            var msgNotice = new Msg_PopupOpen_MsgNotice( ) { msg = msg };
            MessageBroker.Default.Publish( msgNotice );
        }
		#endregion - Function -

		#region - Treat -
		/// <summary>
		/// Clearing first means a repeated call rebuilds the lists instead of appending to them.
		/// Items are only ever added in traversal order, so every enum-based index elsewhere
		/// depends on the hierarchy order.
		/// </summary>
		void InitUIObj( )
		{
			// The tex_p prefix has no trailing underscore, so any name starting with those five
			// characters is taken as a texture.
			var objChilds = gameObject.Descendants( ).Where( x => x.name.StartsWith( "btn_p_" ) ||
				x.name.StartsWith( "label_p_" ) ||
				x.name.StartsWith( "obj_p_" ) ||
                x.name.StartsWith( "spr_p_" ) ||
                x.name.StartsWith( "tex_p" ) ||
                x.name.StartsWith( "pgs_p_" )
			);
			listBtn.Clear( ); listLabel.Clear( ); listObj.Clear( ); listSprite.Clear( ); listProgressBar.Clear( ); listTexture.Clear( );
			
			foreach( var v in objChilds )
			{
				if( v.name.StartsWith( "btn_p_" ) )
				{
					if( v.name != ( ( eUIBtn )listBtn.Count ).ToString( ) )
					{
					}
					
					// The entry is added even if GetComponent finds nothing, so the positions of
					// later buttons do not shift.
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
            // Every handler is throttled, so only the first click in each 0.5-second window acts.
            listBtn[ ( int )eUIBtn.btn_p_minus1 ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
                .Subscribe( _x =>
                {
                    AddFood( -1 );
                } );

            listBtn[ ( int )eUIBtn.btn_p_minus10 ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
                .Subscribe( _x =>
                {
                    AddFood( -10 );
                } );

            listBtn[ ( int )eUIBtn.btn_p_plus1 ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
                .Subscribe( _x =>
                {
                    AddFood( 1 );
                } );

            listBtn[ ( int )eUIBtn.btn_p_plus10 ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
                .Subscribe( _x =>
                {
                    AddFood( 10 );
                } );

            // Cancel only hides the view; the chosen quantity is reset on the next open.
            listBtn[ ( int )eUIBtn.btn_p_cancel ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
                .Subscribe( _x =>
                {
                    listObj[ ( int )eUIObj.obj_p_view ].SetActive( false );
                } );

            listBtn[ ( int )eUIBtn.btn_p_ok ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
                .Subscribe( _x =>
                {
                    // Repeats AddFood's cap and money limits against the final quantity before
                    // anything is sent.
                    if( haveCount + buyCount >= 999 ) { ShowMaxOverToast( ); return; }
                    if( buyCount * perPrice > myMoney ) { ShowMoneyOverToast( ); return; }

                    // Sends the food index and quantity. When the callback runs, the kitchen held
                    // in the base page manager's dormitory data is republished as
                    // Msg_Server_FoodBuy.
                    scene_mainlobby.Instance.packetManager.Base_Request_FoodBuy( foodIdx, buyCount, ( ) =>
                    {
                        Page_Base_Manager pageBaseManager = ( Page_Base_Manager )scene_mainlobby.Instance.GetPageManager( PageName.Base );

                        var serverUpdate = new Msg_Server_FoodBuy( ) { kitchen = pageBaseManager.ServerDormitory.kitchen };
                        MessageBroker.Default.Publish( serverUpdate );
                    } );

                    // The view closes as soon as the request is sent, without waiting for the
                    // callback.
                    listObj[ ( int )eUIObj.obj_p_view ].SetActive( false );
                } );

            // The no button closes the view the same way as cancel, with no request.
            listBtn[ ( int )eUIBtn.btn_p_no ].OnClickAsObservable( )
                .ThrottleFirst( TimeSpan.FromSeconds( 0.5 ) )
                .Subscribe( _x =>
                {
                    listObj[ ( int )eUIObj.obj_p_view ].SetActive( false );
                } );
		}
		#endregion - Treat -
	}
}
