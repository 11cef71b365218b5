/*
 * Runs one round of a falling-ball game over a stack of floors under _floorGroup, ordered top to
 * bottom in the child list. The ball reports its collisions through its onCollisionEnter callback,
 * and they are sorted by tag into bounce, breakup, death or win. A fall below the Y line
 * _crossJudgePosY breaks the current top floor, scores a combo, appends a new floor at the bottom
 * and starts the camera and cylinder following the ball. That line is checked each physics step
 * while the ball is enabled, and again on contacts with parented objects. Subclasses supply the
 * floors and the score formula, and the floor rotator supplies each new floor's turn. Start must
 * have run before OnEnable rebuilds anything, and Reset followed by InitFloors restores the
 * starting layout.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameFoundation.Components;
using GameFoundation.Extension;
using GameFramework;
using HelixJump;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlay.HelixJump.Scripts
{
    public abstract class AbstractBaseGamePlay : AbstractGamePlay
    {
        [Header("BaseGamePlay 引用：")] [SerializeField] private Transform _camera;

        [SerializeField] private Ball _ball;
        [SerializeField] protected Transform _cylinder;
        [SerializeField] protected Transform _floorGroup;
        [SerializeField] private Transform _topFloorPos;
        [SerializeField] private TouchRotate _touchRotate;
        [SerializeField] private Floor _topFloorOrigin;
        [SerializeField] private ColorTheme _colorTheme;
        [SerializeField] private Image _background;
        [SerializeField] private Transform _bgParticleRoot;
        [SerializeField] private AbstractFloorRotator _floorRotator;

        /// <summary>
        /// Start records these so Reset can put the ball, cylinder, camera and ball mesh scale back
        /// where the round began.
        /// </summary>
        private Vector3 _ballOriginPos;
        private Vector3 _cylinderOriginPos;
        private Vector3 _cameraOriginPos;
        private Vector3 _ballOriginScale;
        private bool _cameraFollow;
        private float _lastBallPosY;

        protected int _comboCnt;
        /// <summary>
        /// Y line the ball must drop below, plus _crossJudgeOffset, to count as crossing a floor;
        /// normally it is the current top floor's Y.
        /// </summary>
        private float _crossJudgePosY;
        protected int _crossFloorCnt;
        /// <summary>
        /// Highest unbroken floor; the floors below it are reached through NextSibling, and it
        /// becomes null once none are left.
        /// </summary>
        private Floor _topFloor;
        protected ColorTheme.ColorGroup _curColorGroup;
        private bool _haveStarted;

        /// <summary>
        /// Counts floors created since Reset and is passed to the rotator, so each floor's turn
        /// depends on its order.
        /// </summary>
        protected int _floorSerialNum;
        protected GamePlayCommonSettings _commonSettings;

        [Header("BaseGamePlay 参数设置：")] [SerializeField] protected float _floorGap = 3f;
        [SerializeField] private float _maxExistFloor = 6;
        [SerializeField] private float _ballStopSpeedUpThreshold = 2; // 连续穿过n层楼板时停止加速落体
        [SerializeField] private float _comboCntPerPowerHit = 4; // 连击数达到n时无敌
        [SerializeField] private float _crossJudgeOffset = 0.15f; // 穿过判定，避免强度较大时检测不到
        [SerializeField] private int _showCylinderAndroidLevel = 1; // 安卓暖灯柱显示需要达到的关卡
        [SerializeField] private int _showCylinderIosLevel = 1; // ios暖灯柱显示需要达到的关卡
        protected int _score = 1; // 当前关卡基础分数

        /// <summary>
        /// Reused by SetEnabled so that collecting Floor components does not allocate a new list on
        /// each call.
        /// </summary>
        private List<Floor> _floorsCache = new List<Floor>();

        public Floor topFloorOrigin => _topFloorOrigin;

        public int baseScore
        {
            set { _score = value; }
        }

        public int crossFloorCnt => _crossFloorCnt;

        /// <summary>
        /// With the default 4, the fourth floor crossed in a row without a bounce makes the next
        /// landing break its floor.
        /// </summary>
        private bool _canPowerHit => _comboCnt >= _comboCntPerPowerHit;

        

        /// <summary>
        /// Shows the cylinder only once the player's current level reaches the platform's setting;
        /// on other platforms, such as the editor, its active state is left unchanged.
        /// </summary>
        private void UpdateCylinderActive()
        {
            var level = PlayerModel.instance.curLevel.Value;
            if (Application.platform == RuntimePlatform.Android)
            {
                _cylinder.gameObject.SetActive(level >= _showCylinderAndroidLevel);
                
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _cylinder.gameObject.SetActive(level >= _showCylinderIosLevel);

            }
        }


        protected virtual void OnEnable()
        {
            UpdateCylinderActive();
            _ball.gameObject.SetActive(true);
            _ball.onCollisionEnter += OnBallCollisionEnter;

            SetEnabled(true);
            // On the first enable Start has not run yet and sets up the floors itself; later
            // enables re-theme and rebuild them.
            if (_haveStarted)
            {
                RandomColorTheme();
                InitFloors();
            }
            
        }

        protected virtual void OnDisable()
        {
            _ball.onCollisionEnter -= OnBallCollisionEnter;
            Reset();
            SetEnabled(false);
            _ball.gameObject.SetActive(false);
            // Hides every background particle; ChangeColor reactivates the one the next theme
            // needs.
            foreach (Transform child in _bgParticleRoot)
            {
                child.gameObject.SetActive(false);
            }
        }

        protected virtual void Start()
        {
            _commonSettings = GetComponent<GamePlayCommonSettings>();
            _haveStarted = true;
            // These origins are read only here, so later Reset and Relive calls measure from the
            // layout as first placed.
            _ballOriginPos = _ball.transform.position;
            _cylinderOriginPos = _cylinder.position;
            _cameraOriginPos = _camera.position;
            _ballOriginScale = _ball.transform.Find("Mesh").localScale;
            // Recycling the top floor only deactivates it; LoadTopFloor and Relive reposition and
            // reactivate this same object.
            _topFloorOrigin.onRecycleEv += floor => { floor.gameObject.SetActive(false); };
            _floorRotator.Init(this);
            RandomColorTheme();
            InitFloors();
        }

        private void FixedUpdate()
        {
            // While paused the ball is disabled, so no crossing is detected.
            if (!_ball.enabled)
            {
                return;
            }

            CheckCrossFloor();
        }

        private void LateUpdate()
        {
            if (_cameraFollow)
            {
                CameraFollow();
            }
        }


        public override void Pause()
        {
            SetEnabled(false);
        }

        public override void Play()
        {
            SetEnabled(true);
        }

        public override void Replay()
        {
            UpdateCylinderActive();
            Reset();
            InitFloors();
        }

        protected virtual void Reset()
        {
            _floorSerialNum = 0;
            _floorRotator.Reset();

            _cameraFollow = false;
            _comboCnt = 0;
            _crossFloorCnt = 0;
            SetEnabled(true);

            _ball.NormalMode();
            // Pause makes the body kinematic so it can be moved; _ball.Reset at the end makes it
            // dynamic again with zero velocity.
            _ball.Pause();
            _ball.transform.position = _ballOriginPos;
            _ball.transform.Find("Mesh").localScale = _ballOriginScale;
            _floorGroup.localRotation = Quaternion.identity;

            _cylinder.position = _cylinderOriginPos;
            _camera.position = _cameraOriginPos;

            Clear();

            _ball.Reset();
        }

        private void Clear()
        {
            // Recycles every Floor on an active object under the group, including the top floor,
            // whose recycle handler deactivates it.
            var items = _floorGroup.GetComponentsInChildren<Floor>();
            Array.ForEach(items, item => item.Recycle());
        }


        public override void Relive()
        {
            _floorRotator.Reset();
            // The ball restarts on a fresh floor one gap above the current top floor; breaking
            // that floor calls OnBallFalling again, and this decrement cancels the extra count.
            _crossFloorCnt--;
            _crossJudgePosY = _topFloor.transform.position.y + _floorGap;
            SyncCameraPos(_crossJudgePosY, false);
            _floorGroup.rotation = Quaternion.identity;
            // Puts the reused top floor ahead of the current top floor in the child order, so
            // NextSibling can lead back down to the remaining floors once it breaks.
            _topFloorOrigin.transform.SetSiblingIndex(_topFloor.transform.GetSiblingIndex() - 1);
            _topFloor = _topFloorOrigin;
            _topFloorOrigin.transform.position = new Vector3(0, _crossJudgePosY, 0);
            _topFloorOrigin.ChangeColor(_curColorGroup);
            _topFloor.gameObject.SetActive(true);
            // Keeps the ball's start-of-game height above the top floor: ballOffset is how far the
            // ball started above _topFloorPos.
            var ballOffset = _ballOriginPos.y - _topFloorPos.position.y;
            var pos = _ball.transform.position;
            pos.y = _crossJudgePosY + ballOffset;
            _ball.transform.position = pos;
            _ball.Reset();
            Play();
        }

        /// <summary>
        /// 踩到安全扇区
        /// </summary>
        /// <param name="other"></param>
        private void OnHitSafeSector(Collision other)
        {
            SyncCameraPos(other.transform.position.y);
            if (_canPowerHit)
            {
                // Set to -1 because the ball still falls through the broken floor's line;
                // OnBallFalling then raises it to 0, and since _topFloor already points one floor
                // lower, CheckCrossFloor only moves the line down without breaking or scoring.
                _comboCnt = -1;
                _ball.NormalMode();
                var parent = other.transform.parent;
                parent.GetComponent<Floor>().Breakup(_curColorGroup.ball, _commonSettings.floorExplodeHorizonalForce,
                                                     _commonSettings.floorExplodeAngle, _commonSettings.floorExplodeDuration);
                // The cross line stays at the broken floor's height while the floor below becomes
                // the top floor.
                _topFloor = parent.NextSibling().GetComponent<Floor>();
                _ball.Rebound(true);
            }
            else
            {
                _comboCnt = 0;
                _ball.Rebound(false);
            }
        }

        /// <summary>
        /// 踩到危险扇区
        /// </summary>
        /// <param name="other"></param>
        private void OnHitDangerSector(Collision other)
        {
            SyncCameraPos(other.transform.position.y);
            if (_canPowerHit)
            {
                _comboCnt = -1;
                _ball.NormalMode();
                _ball.Rebound(true);
                // The floor is found through the danger collider's parents, while the safe-sector
                // branch uses the direct parent.
                var floor = other.gameObject.GetComponentInParent<Floor>();
                floor.Breakup(_curColorGroup.ball, _commonSettings.floorExplodeHorizonalForce, _commonSettings.floorExplodeAngle, _commonSettings.floorExplodeDuration);
                _topFloor = floor.transform.NextSibling().GetComponent<Floor>();
            }
            else
            {
                _comboCnt = 0;
                ServiceLocator.audioService.Play(_ball.deathSound);
                // The fail event waits for the death sound to finish; Pause stops the ball and
                // input in the meantime.
                Invoke(nameof(TriggerFailEv), _ball.deathSound.length);
                Pause();
            }
        }

        /// <summary>
        /// 到达终点
        /// </summary>
        /// <param name="other"></param>
        private void OnHitDestination(Collision other)
        {
            _ball.NormalMode();
            // TriggerWinEv runs when the camera tween completes, and this overload tweens only
            // while the camera is following.
            SyncCameraPos(other.transform.position.y, TriggerWinEv);
            Pause();
        }

        /// <summary>
        /// 小球碰撞地面总接口
        /// </summary>
        /// <param name="other"></param>
        private void OnBallCollisionEnter(Collision other)
        {
            // Contacts with objects that have no parent are ignored, which skips both crossing and
            // sector handling.
            if (other.transform.parent == null) return;

            // If the ball is already below the cross line the floor counts as passed: the ball
            // gets a velocity change of minus the relative velocity and no sector handler runs.
            if (CheckCrossFloor())
            {
                _ball.ChangeSpeed(-other.relativeVelocity);
                return;
            }

            // SafeSector and Destination need exact tags, while any tag containing Danger counts
            // as a danger sector.
            if (other.gameObject.CompareTag("SafeSector"))
            {
                OnHitSafeSector(other);
            }
            else if (other.gameObject.tag.Contains("Danger"))
            {
                OnHitDangerSector(other);
            }
            else if (other.gameObject.CompareTag("Destination"))
            {
                OnHitDestination(other);
            }
        }

        private void OnBallFalling()
        {
            _crossFloorCnt++;
            _comboCnt++;
            // With the default threshold of 2, the ball's extra downward force stops from the
            // second floor crossed in a row until the next Rebound restarts it.
            if (_comboCnt >= _ballStopSpeedUpThreshold)
            {
                _ball.StopAccelerate();
            }

            if (_canPowerHit)
            {
                _ball.GodMode();
            }

            // Each crossing adds one floor at the bottom, so the stack ahead of the ball stays the
            // same size until the subclass stops supplying floors.
            LoadNextFloor();
            StartCameraFollow(_crossJudgePosY);
        }


        // 启用或停用滑动和碰撞
        private void SetEnabled(bool flag)
        {
            _touchRotate.enabled = flag;
            _ball.enabled = flag;
            // Fills the cache with the Floor components found on active objects under the group.
            _floorGroup.GetComponentsInChildren(_floorsCache);
            _floorsCache.ForEach(item => { item.enabled = flag; });
            _floorsCache.Clear();
        }



        // 随机颜色主题
        protected void RandomColorTheme()
        {
            // Random.Range with int bounds excludes the upper bound, so every item can be picked;
            // the list must not be empty.
            _curColorGroup = _colorTheme.items[UnityEngine.Random.Range(0, _colorTheme.items.Count)];
            ChangeColor(_curColorGroup);
        }

        private GameObject FindParticle(string name)
        {
            GameObject particle = null;
            // Activates the child whose name matches and deactivates the others; returns null when
            // none matches.
            foreach (Transform child in _bgParticleRoot)
            {
                if (child.name == name)
                {
                    child.gameObject.SetActive(true);
                    particle = child.gameObject;
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }

            return particle;
        }

        public void ChangeColor(ColorTheme.ColorGroup colorGroup)
        {
            if (colorGroup.background != null)
            {
                _background.sprite = colorGroup.background;
            }

            if (colorGroup.particle != null)
            {
                // The instance is named after the prefab with _clone appended, so later theme
                // changes find and reuse it instead of instantiating again.
                var particleName = $"{colorGroup.particle.name}_clone";
                var particle = FindParticle(particleName);
                if (particle == null)
                {
                    particle = Instantiate(colorGroup.particle);
                    particle.name = particleName;
                    particle.transform.SetParent(_bgParticleRoot, false);
                }

                // The prefab's own position is read as a point in the background's local space.
                var worldPos = _background.transform.TransformPoint(colorGroup.particle.transform.position);
                particle.transform.position = worldPos;
            }

            _cylinder.GetComponent<MaterialPropertyBlockModifier>().SetMainColor(colorGroup.cylinder);
            _ball.color = colorGroup.ball;
        }

        private Floor GetNextFloor()
        {
            // Floors below the top floor are its later siblings; null means none is loaded below
            // it.
            var trans = _topFloor.transform.NextSibling();
            if (trans == null)
            {
                return null;
            }

            return trans.GetComponent<Floor>();
        }

        /// <summary>
        /// 检测穿过楼板
        /// 穿过楼板需要的最低小球高度
        /// </summary>
        /// <returns>穿过返回true 并且完成一些跨楼板后的相应操作</returns>
        private bool CheckCrossFloor()
        {
            // With the default offset 0.15, a floor line at Y 0 counts as crossed once the ball is
            // below 0.15.
            var judgePos = _crossJudgePosY + _crossJudgeOffset;
            if (_ball.transform.position.y >= judgePos)
            {
                return false;
            }

            // OnBallFalling runs before the line moves, so camera following starts from the line
            // just crossed.
            OnBallFalling();
            _ball.OnCrossFloorPos();

            // With no floors left, the line moves to the last child of the group.
            if (_topFloor == null)
            {
                _crossJudgePosY = _floorGroup.LastChild().position.y;
                return true;
            }

            if (judgePos - _topFloor.transform.position.y >= _floorGap)
            {
                //脚已经接触地面但是没有爆
                _crossJudgePosY = _topFloor.transform.position.y;
                return true;
            }

            _ball.OnCrossFloor();
            _topFloor.Breakup(_commonSettings.floorExplodeHorizonalForce, _commonSettings.floorExplodeAngle, _commonSettings.floorExplodeDuration);

            //结算
            var score = CalculateScore(_score, _comboCnt);
            TriggerScoreEv(score, _comboCnt);

            //获取低一层的楼板容器
            _topFloor = GetNextFloor();
            // With no floor below, the line still drops one gap, so the next crossing takes the
            // null branch above.
            _crossJudgePosY = _topFloor != null
                    ? _topFloor.transform.position.y
                    : _crossJudgePosY - _floorGap;
            return true;
        }

        /// <summary>
        /// 同步设置相机Y坐标和柱子Y坐标
        /// </summary>
        private void SyncCameraPos(float posY, bool withTween, Action finishCb = null)
        {
            var pos = _camera.position;
            // The camera keeps the vertical offset it had from the top floor at the start: with
            // camera origin 10 and top floor 4, a floor at -9 puts the camera at -3.
            pos.y = posY + _cameraOriginPos.y - _topFloorPos.position.y;
            if (withTween)
            {
                if (finishCb != null)
                {
                    _camera.DOMove(pos, 0.3f).OnComplete(() =>
                    {
                        finishCb();
                    });
                }
                else
                {
                    _camera.DOMove(pos, 0.3f);
                }
            }
            else
            {
                _camera.position = pos;
                if (finishCb != null)
                {
                    finishCb();
                }
            }

            pos = _cylinder.position;
            pos.y = posY + _cylinderOriginPos.y - _topFloorPos.position.y;
            if (withTween)
            {
                _cylinder.DOMove(pos, 0.3f);
            }
            else
            {
                _cylinder.position = pos;
            }

            // Following stops here, and _lastBallPosY is cleared so the next StartCameraFollow
            // sets it again.
            _cameraFollow = false;
            _lastBallPosY = 0;
        }

        private void SyncCameraPos(float posY, Action finishCb = null)
        {
            // Re-syncs only while following; a landing with no crossing since the last sync leaves
            // the camera and cylinder where they are.
            if (!_cameraFollow) return;
            SyncCameraPos(posY, true, finishCb);
        }

        /// <summary>
        /// 开始相机跟随小球
        /// </summary>
        /// <param name="posY">同步的posY</param>
        private void StartCameraFollow(float posY)
        {
            if (_cameraFollow) return;
            // Seeds the last position with the given line rather than the ball's Y, so the first
            // follow step also covers how far the ball has already dropped below it.
            _lastBallPosY = posY;
            _cameraFollow = true;
        }


        /// <summary>
        /// 相机跟随小球
        /// </summary>
        private void CameraFollow()
        {
            // Moves the camera and cylinder by the ball's Y change since the previous frame,
            // upward moves included, keeping their offset to the ball fixed.
            var curBallPosY = _ball.transform.position.y;
            var deltaPosY = curBallPosY - _lastBallPosY;
            _camera.Translate(0, deltaPosY, 0);
            _cylinder.Translate(0, deltaPosY, 0);
            _lastBallPosY = curBallPosY;
        }

        private void LoadTopFloor()
        {
            // Re-reads the rotator's starting angle from the top floor before any new floor is
            // rotated.
            _floorRotator.Init(this);
            _topFloor = _topFloorOrigin;
            // As the last child, the top floor is the base that LoadNextFloor stacks the first new
            // floor under.
            _topFloor.transform.SetAsLastSibling();
            _topFloor.transform.position = _topFloorPos.position;
            _topFloor.ChangeColor(_curColorGroup);
            _crossJudgePosY = _topFloorPos.position.y;
            _topFloor.gameObject.SetActive(true);
        }

        protected virtual void InitFloors()
        {
            LoadTopFloor();
            // Loads _maxExistFloor floors under the top floor, 6 by default, or fewer if
            // CreateFloor runs out.
            for (var i = 0; i < _maxExistFloor; i++)
            {
                LoadNextFloor();
            }
        }


        private void LoadNextFloor()
        {
            var floor = CreateFloor();
            if (floor == null)
            {
                return;
            }

            // Only floors actually created advance the serial number, so the first loaded floor
            // gets 1.
            _floorSerialNum++;

            // Each floor goes one gap below the current last child, so with the default gap floors
            // sit 3 units apart.
            var pos = _floorGroup.LastChild().position + new Vector3(0, -_floorGap, 0);
            floor.transform.SetParent(_floorGroup, false);
            floor.transform.position = pos;
            floor.transform.rotation = _floorRotator.GetRotation(this, _floorSerialNum);
            floor.ChangeColor(_curColorGroup);
        }

        protected abstract int CalculateScore(int score, int comboCnt);
        protected abstract Floor CreateFloor();
    }
}
