/*
 * A building whose SaveBuildingInfo is pushed to SaveManager as it enters and leaves service, with
 * its HUD and two state objects switched to match.
 */
namespace QuavaNix
{
    using UnityEngine;

    public class SaveBuilding : QuavaNixBuilding
    {
        public GameObject ableObj;
        public GameObject disableObj;
        public GameObject saviorHud;
		private SaviorHudController hudInfo;

        protected override void OnBehaviorAwake()
        {
            base.OnBehaviorAwake();
            hudInfo = saviorHud.GetComponent<SaviorHudController>();
        }

		/// <summary>
		/// data must be the SaveBuildingInfo made in InitMyInfo; any other type makes this cast
		/// throw.
		/// </summary>
		public SaveBuildingInfo mData { get { return (SaveBuildingInfo)data; } }
		/// <summary>
		/// With no JSON the info is built from this building; otherwise it is rebuilt from the
		/// saved JSON.
		/// </summary>
		public override BuildingInfo InitMyInfo(JsonValue json = null)
		{
			if (json == null)
			{
				var info = new SaveBuildingInfo(this);
				return info;
			}
			else
			{
				var info = new SaveBuildingInfo(json);
				return info;
			}
		}

		public override void ToServerState(BaseOperationCache.OnOperationComplete onServerStartOver = null)
		{
            ActiveHud(false);
			SaveManager.GetInstance().UpdateInfo(mData);
            RefrashState(true);
			base.ToServerState(onServerStartOver);
		}

		public override void StopServerState(BaseOperationCache.OnOperationComplete onServerStopOver = null)
		{
			// Leaving service shows the HUD with serverTime as its cooldown and switches to the
			// disabled object before the info is saved.
			ActiveHud(true);
			hudInfo.SetCdTime(mData.serverTime);
            RefrashState(false);
			SaveManager.GetInstance().UpdateInfo(mData);
			base.StopServerState(onServerStopOver);
		}

        private void RefrashState(bool isActive)
        {
            ableObj.SetActive(isActive);
            // The disabled object stays hidden while visiting a friend.
            disableObj.SetActive(!isActive && !FriendManager.instance.IsVisiting());
        }

		public override void DeleteServerState()
		{
			ActiveHud(false);
			ableObj.SetActive(false);
			SaveManager.GetInstance().DelInfo(mData);
		}

		public void ActiveHud(bool value)
		{
			saviorHud.SetActive(value);
		}
    }
}
