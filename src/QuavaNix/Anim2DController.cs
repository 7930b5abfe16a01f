using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace QuavaNix
{
    /// <summary>
    /// Frames of one animation state: introImage plays once, then frameImage loops, each frame
    /// shown for frameTime seconds.
    /// </summary>
    [Serializable]
    public class Anim2DData
    {
        public Anim2DState state;
        public List<Sprite> introImage = new List<Sprite>();
        public List<Sprite> frameImage = new List<Sprite>();
        public float frameTime = 0.1f;
    }

    /// <summary>
    /// Frame animator: shows the frames of the current state on an Image, timed on the engine
    /// clock. ChangeState to the state already playing changes nothing. With isAutoStandBy the
    /// state plays once and then rests in its stand-by state (Open to StandByOpen, MoveDown to
    /// StandByDown, ActionLeft to StandByLeft). Hide hides the image; HideButCanClick only makes it
    /// clear. A state without frames shows nothing new and lasts no time.
    /// </summary>
    public class Anim2DController : Anim2DBaseController
    {
        public Image image;
        public List<Anim2DData> animList = new List<Anim2DData>();
        public Anim2DState defaultState = Anim2DState.StandByDown;

        Anim2DState _currentState;
        bool _hasState;
        Anim2DData _data;
        bool _isAutoStandBy;
        int _frame;
        float _timer;

        public override Anim2DState currentState
        {
            get { return _currentState; }
            set { ChangeState(value); }
        }

        public override float displayAlpha
        {
            get { return base.displayAlpha; }
            set
            {
                base.displayAlpha = value;
                _ApplyVisible();
            }
        }

        public Anim2DData GetAnimData(Anim2DState state)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                if (animList[i].state == state)
                {
                    return animList[i];
                }
            }
            return new Anim2DData { state = state, frameTime = 0f };
        }

        public override void ChangeState(Anim2DState newState, bool isAutoStandBy = false)
        {
            if (_hasState && newState == _currentState && isAutoStandBy == _isAutoStandBy)
            {
                return;
            }
            _hasState = true;
            _currentState = newState;
            _isAutoStandBy = isAutoStandBy;
            _data = GetAnimData(newState);
            _frame = 0;
            _timer = 0f;
            _ApplyVisible();
            _ShowFrame();
            if (_isAutoStandBy && _FrameCount() == 0)
            {
                ChangeState(_StandByOf(newState));
            }
        }

        /// <summary>
        /// Swaps every frame for its wallpaper variant: the base sprite name with "_" + (id - 1)
        /// added, the plain name for wallpaper 1. A variant that does not exist keeps the frame.
        /// </summary>
        public void ChangeFrameList(int wallpaperId, int index)
        {
            for (int i = 0; i < animList.Count; i++)
            {
                _ChangeFrames(animList[i].introImage, wallpaperId);
                _ChangeFrames(animList[i].frameImage, wallpaperId);
            }
            _ShowFrame();
        }

        void Awake()
        {
            if (image == null)
            {
                image = GetComponent<Image>();
            }
        }

        void Start()
        {
            if (!_hasState)
            {
                ChangeState(defaultState);
            }
        }

        void Update()
        {
            int count = _FrameCount();
            if (_data == null || count == 0 || _data.frameTime <= 0f)
            {
                return;
            }
            _timer += Time.deltaTime;
            while (_timer >= _data.frameTime)
            {
                _timer -= _data.frameTime;
                _frame++;
                if (_frame >= count)
                {
                    if (_isAutoStandBy)
                    {
                        ChangeState(_StandByOf(_currentState));
                        return;
                    }
                    // The intro is not repeated: the loop restarts at the first loop frame.
                    _frame = _data.introImage.Count;
                    if (_frame >= count)
                    {
                        _frame = 0;
                    }
                }
                _ShowFrame();
            }
        }

        int _FrameCount()
        {
            return _data == null ? 0 : _data.introImage.Count + _data.frameImage.Count;
        }

        void _ShowFrame()
        {
            if (image == null || _FrameCount() == 0)
            {
                return;
            }
            int intro = _data.introImage.Count;
            image.sprite = _frame < intro ? _data.introImage[_frame] : _data.frameImage[_frame - intro];
        }

        void _ApplyVisible()
        {
            if (image == null)
            {
                return;
            }
            image.enabled = _currentState != Anim2DState.Hide;
            Color c = image.color;
            c.a = _currentState == Anim2DState.HideButCanClick ? 0f : displayAlpha;
            image.color = c;
        }

        static Anim2DState _StandByOf(Anim2DState state)
        {
            int s = (int)state;
            if (s >= (int)Anim2DState.StandBy && s < (int)Anim2DState.Sit)
            {
                return state;
            }
            // Open (9) and Close (10) keep their number; the rest keep their direction digit.
            return (Anim2DState)((int)Anim2DState.StandBy + (s <= (int)Anim2DState.Close ? s : s % 10));
        }

        static void _ChangeFrames(List<Sprite> frames, int wallpaperId)
        {
            for (int i = 0; i < frames.Count; i++)
            {
                if (frames[i] == null)
                {
                    continue;
                }
                string name = frames[i].name;
                int cut = name.LastIndexOf('_');
                int n;
                if (cut > 0 && int.TryParse(name.Substring(cut + 1), out n))
                {
                    name = name.Substring(0, cut);
                }
                if (wallpaperId != 1)
                {
                    name = name + "_" + (wallpaperId - 1);
                }
                Sprite sprite = BuildingManager.GetInstance().GetWallpaperSpriteOfName(name);
                if (sprite != null)
                {
                    frames[i] = sprite;
                }
            }
        }
    }
}
