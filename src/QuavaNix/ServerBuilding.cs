/*
 * A building with working and broken visuals that players pay coins to repair. Starting or
 * stopping server state updates StateManager and switches between ableObj and disableObj. Clicking
 * topObj starts a repair when the building is disabled and no friend visit is under way. The
 * repair checks coins, sends a repair command, and the reply updates currency, building data and
 * state.
 */
using BehaviorTree;
namespace QuavaNix
{
	public class ServerBuilding : QuavaNixBuilding
	{
		public UnityEngine.GameObject ableObj;
		public UnityEngine.GameObject disableObj;
		public UnityEngine.GameObject topObj;
		public ServerBuilding ()
		{

		}

		public ServerBuildingInfo mData {
			get { return (ServerBuildingInfo)data; }
		}

		protected override void OnBehaviorAwake ()
		{
			base.OnBehaviorAwake ();
			// Clicks on the top object are routed to Repair from the moment the behaviour wakes.
			QuavaNixEventListener.Add (topObj).onClick = Repair;
		}

		public override BuildingInfo InitMyInfo (JsonValue json = null)
		{
			// Without JSON, the info is built from this building; with JSON, it is parsed from
			// that JSON. The result is returned and not stored in data here.
			if (null == json) {
				ServerBuildingInfo data = new ServerBuildingInfo (this);
				return data;
			} else {
				ServerBuildingInfo data = new ServerBuildingInfo (json);
				return data;
			}
		}

		public override void ToServerState (BaseOperationCache.OnOperationComplete onServerStartOver = null)
		{
			StateManager.GetInstance ().UpdateInfo (mData,true);
			RefrashState (true);
			base.ToServerState (onServerStartOver);
		}

		public override void StopServerState (BaseOperationCache.OnOperationComplete onServerStopOver = null)
		{
			RefrashState (false);
			StateManager.GetInstance ().UpdateInfo (mData,false);

			base.StopServerState (onServerStopOver);
		}

		void RefrashState (bool isActive)
		{
			ableObj.SetActive (isActive);
			// The broken marker shows only while inactive and not visiting, so it never appears
			// during a friend visit.
			disableObj.SetActive (!isActive && !FriendManager.instance.IsVisiting ());
		}

		public override void DeleteServerState ()
		{
			StateManager.GetInstance ().DelInfo (mData);
		}

		public void Repair (UnityEngine.GameObject noUse)
		{
			// Repairs are ignored while visiting a friend.
			if (FriendManager.instance.IsVisiting ())
				return;
			
			if (mData.currentState == QuavaNixObjState.Disable) {
				OnRepair (null);
			}
		}

		public void OnRepair (UnityEngine.GameObject ob)
		{
			int ServiceCoin = mData.config.serviceValue;
			// SendBuildRepair runs only through the callback given to IsItemEnough; the method
			// simply returns either way.
			if (!KnapsackManager.GetInstance ().IsItemEnough (new KnapsackItem(KnapsackType.Coin,ServiceCoin), true, delegate(UnityEngine.GameObject obj) {
				SendBuildRepair ();
			})) {
				return;
			}
		}

		public void SendBuildRepair(){
			SocketNetCommand command = new SocketNetCommand (22014, OnSuessRepair);
			command.AddField ("buildId", mData.uid);
			SocketManager.GetInstance ().Send (command);
		}
		/// <summary>
		/// Currency from the reply is applied first. Then the service cost pops up over the
		/// building, the data is refreshed from updateBuilding, and the state returns to Normal.
		/// </summary>
		void OnSuessRepair(JsonValue json){
			KnapsackManager.GetInstance ().ProcessCurrency (json);
			QuavaNixMoneyObj.Create (mData.config.serviceValue, gameObject);
			mData.UpdateInfo (json.Get("updateBuilding"));
			mData.UpdateState (QuavaNixObjState.Normal);
		}
	}

}
