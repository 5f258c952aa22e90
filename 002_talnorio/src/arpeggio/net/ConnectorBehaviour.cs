/*
 * Builds one Connector from inspector settings when the component wakes, and closes that
 * connector's Socket.IO manager on destroy if it is still open.
 */
using UnityEngine;
using BestHTTP.JSON;
using arpeggio.common;

namespace arpeggio.net {
    public class ConnectorBehaviour : MonoBehaviour {

		// サーバーの種類列挙子
		public enum ServerType { Debugging, Test, Development, DemoGuru, DemoAws, DemoAwsTokyo, Production };

        // Unityエディター用
        public ServerType serverType = ServerType.Development;  // サーバー種別
        public string[] developmentServerAddresses = new string[0];  // 開発用サーバー名

        public string cognitoIdentityPoolId = string.Empty; // Cognito IDプールID
        public string cognitoRegionSystemName = Amazon.RegionEndpoint.APNortheast1.SystemName;  // Cognito リージョン名
        public string lambdaRegionSystemName = Amazon.RegionEndpoint.APNortheast1.SystemName;  // Lambda リージョン名

        private Connector connector { get; set; }  // コネクター

        // Use this for initialization
        private void Awake() {
            // If a Connector instance already exists, this component leaves its own connector
            // null, so its OnDestroy closes nothing.
            if (Connector.instance != null) {
                return;
            }
            // Every server type except Production passes true here.
            connector = new Connector(gameObject, (serverType != ServerType.Production), developmentServerAddresses, cognitoIdentityPoolId, cognitoRegionSystemName, lambdaRegionSystemName);
        }

        private void OnDestroy() {
            // The null checks guard components that skipped creation in Awake.
            if (connector != null &&
                connector.socket != null && connector.socket.Manager.State == BestHTTP.SocketIO.SocketManager.States.Open) {
                connector.socket.Manager.Close();
            }
        }
    }
}
