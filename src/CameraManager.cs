/*
 * Creates and holds the scene's extra cameras behind a static instance that Awake sets. Start
 * loads the focus camera as a child of camera3D, the flicker camera beside camera3D, and two UI
 * cameras under the shared 2D UI camera. It then copies field of view, culling layers and depth
 * onto them through SyncPropOfCameras. It also records the starting camera position, orthographic
 * size and mask material. The other methods read those values, swap the current 3D camera, tint
 * the mask or change the battle UI camera's field of view, so they rely on Start having run first.
 */
using UnityEngine;

/// <summary>
/// 负责场景中所有Camera的产生与管理
/// </summary>
public class CameraManager : MonoBehaviour
{
    #region 不确定这几个muiltCamera存在的必要性
    /// <summary>
    /// Assigned in Awake, so GetInstance returns null before any Awake and returns the
    /// last-awakened instance if several exist.
    /// </summary>
    private static CameraManager instance_;

    // 场景
    public Camera camera3D;
    // 模拟相机位置
    public GameObject cameraNode;
    // 检视相机
    private Camera mMaskCamera;
    public Camera maskCamera { get { return mMaskCamera; } }
    // 场景相机
    public Camera camera2D { get { return UIManager.GetInstance().camera2D; } }
    private Camera mCurCamera;
    // 战斗界面相机（战斗UI相机，战斗面板UI所在，用这个相机相机，motion时会跳动）
    private Camera mBattleUICamera;
    public Camera battleUICamera { get { return mBattleUICamera; } }
    // 战斗提示相机（战斗UI相机，战斗中的提示，BOSS来了，Wave）
    private Camera mBattleTipCamera;
    public Camera battleTipCamera { get { return mBattleTipCamera; } }
    // 检视节点
    private GameObject mMaskNode;
    public GameObject maskNode { get { return mMaskNode; } }
    // 闪烁相机
    private Camera mFlickerCamera;
    public Camera flickerCamera { get { return mFlickerCamera; } }
    #endregion

    // cullingMask
    protected int mCullMask;

    // 相机位置
    protected Vector3 mCameraPos;

    // 相机大小
    protected float mCameraSize;

    // 蒙板颜色
    protected Material mMaskMaterial;
    public bool isSameFieldView = true;

    public void Awake()
    {
        instance_ = this;
    }

    public void Start()
    {
        // 创建功能相机（在Main Camera中的对象）的实例
        mMaskCamera = CreateCamera("Battle/camera/focus_camera");

        // Parented to camera3D's parent rather than camera3D, so the flicker camera is a sibling
        // and does not inherit camera3D's local transform.
        mFlickerCamera = NGUITools.AddChild(camera3D.transform.parent.gameObject, Resources.Load("Battle/camera/flicker_camera", typeof(GameObject)) as GameObject).GetComponent<Camera>();
        // Finding the mask node needs the focus camera to be created first, which happens just
        // above.
        mMaskNode = maskCamera.transform.Find("mask").gameObject;

        // The current 3D camera starts as camera3D; ResetCurCamera3D returns it to this value.
        mCurCamera = camera3D;

        mBattleUICamera = CreateUICamera("Battle/camera/ui_object_camera");

        // Uses the same prefab as the battle UI camera. SyncPropOfCameras tells the two apart by
        // giving this one the MapUI layer and a depth one higher, so it draws on top.
        mBattleTipCamera = CreateUICamera("Battle/camera/ui_object_camera");
        // Must run after all three cameras exist, because it writes to each of them.
        SyncPropOfCameras();

        // 清除UI基础相图层的深度 防止像素不穿。（UI渲染模式分为无相机和有相机，该属性是有相机渲染情况下才有效。）
        camera2D.clearFlags = CameraClearFlags.Depth;

        mCameraPos = cameraNode.transform.position;
        // Snapshot taken once, so later camera moves do not change what GetCameraPos and
        // GetCameraSize return.
        mCameraSize = camera3D.orthographicSize;

        if (mMaskNode != null)
        {
            // Renderer.material returns a per-renderer material instance, so SetMaskColor tints
            // only this mask.
            mMaskMaterial = mMaskNode.GetComponent<Renderer>().material;
        }
    }

    public void SyncPropOfCameras()
    {
        float and_fov = camera3D.fieldOfView;

        mFlickerCamera.fieldOfView = and_fov;
        // Shifting 1 by the layer index gives a single-layer mask; for example, layer 8 gives 256.
        mBattleUICamera.cullingMask = 1 << LayerMask.NameToLayer("BattleUI");
        
        mBattleTipCamera.cullingMask = 1 << LayerMask.NameToLayer("MapUI");
        mBattleTipCamera.depth = mBattleUICamera.depth + 1;

        // When this is false, the focus camera keeps its prefab field of view and ChangeBUICamerFV
        // becomes active.
        if(isSameFieldView)
            mMaskCamera.fieldOfView = and_fov;
    }

    // 创建场景相机的子级3D相机（渲染场景城镇）
    private Camera CreateCamera(string url)
    {
        return NGUITools.AddChild(camera3D.gameObject,
                          Resources.Load(url, typeof(GameObject)) as GameObject).GetComponent<Camera>();
    }
    // 创建场景相机的子级2D相机（UIpanel是在UIRoot这个节点的子节点，UIpanel本质是用相机渲染出来的）
    private Camera CreateUICamera(string url)
    {
        return NGUITools.AddChild(camera2D.gameObject,
                          Resources.Load(url, typeof(GameObject)) as GameObject).GetComponent<Camera>();
    }

    public static CameraManager GetInstance()
    {
        return instance_;
    }

    public void EnableAllCameras(bool isEnable)
    {
        camera3D.gameObject.SetActive(isEnable);
        mBattleUICamera.gameObject.SetActive(isEnable);
        mBattleTipCamera.gameObject.SetActive(isEnable);
    }

    public Vector3 GetCameraPos()
    {
        return mCameraPos;
    }

    public float GetCameraSize()
    {
        return mCameraSize;
    }

    /// <summary>
    /// 获取CullMask
    /// </summary>
    /// <returns></returns>
    public int GetCullMask()
    {
        // Stays 0, meaning no layers, until AssignCullMask copies camera3D's mask.
        return mCullMask;
    }

    /// <summary>
    /// 把 MainCamera 的 cullingMask 保存
    /// </summary>
    public void AssignCullMask()
    {
        mCullMask = camera3D.cullingMask;
    }

    public Camera GetCurCamera3D()
    {
        return mCurCamera;
    }

    public void SetCurCamera3D(Camera targetCamera)
    {
        mCurCamera = targetCamera;
    }

    public void ResetCurCamera3D()
    {
        mCurCamera = camera3D;
    }

    public void SetMaskColor(Color maskColor)
    {
        if (mMaskMaterial != null)
        {
            mMaskMaterial.color = maskColor;
        }
    }
    
    public void ChangeBUICamerFV(bool isRecover)
    {
        // Acts only when the views are allowed to differ; otherwise the battle UI camera is left
        // unchanged.
        if (isSameFieldView) return;

        // 战斗相机的FieldOfView遇到没有对应图层存在时，是为0的
        mBattleUICamera.fieldOfView = isRecover ? camera3D.fieldOfView :  mMaskCamera? mMaskCamera.fieldOfView: camera3D.fieldOfView;
    }

    public void ClearMaskCamera()
    {
        GameObject.DestroyImmediate(mMaskCamera);
        // Clearing the references makes ChangeBUICamerFV use its camera3D fallback from now on.
        mMaskCamera = null;
        mMaskNode = null;
    }
}
