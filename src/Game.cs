/*
 * Runs a timed line-drawing round on a 3x3 or 3x4 board of Gyro objects. The player taps a gyro
 * named in the current GameTask, drags through the neighbours that the task's AcceptedConnects
 * allow, and completes a level once every task point is linked. Start3X3 or Start3X4 configures
 * the board and calls StartGame, and WaitBeforeStart sets Main.GameStarted two seconds later.
 * While that flag is set, Update drives input, the countdown and the line, using the hit stored by
 * FixedUpdate's raycast. A finished chain goes through NewLevel to score and ChangeGameStage to
 * open the next task, ReturnLine resets the chain after any break, release or level, and EndGame
 * saves coins and high scores when time runs out.
 */
using System.Collections;
using UnityEngine;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Palette set in the inspector: index 0 tints the line and linked gyros, index 1 marks a
    /// failed touch, and indexes 4 and 5 are copied into CounterColors in Awake.
    /// </summary>
    public Color[] Colors;

    /// <summary>
    /// Static, so other scripts can read the counter colours; it is filled from Colors[4] and
    /// Colors[5] in Awake and holds zeroed colours until then.
    /// </summary>
    public static Color[] CounterColors = new Color[2];

    /// <summary>
    /// True while a chain is being drawn; only a valid first touch sets it, and any miss, break,
    /// release or ReturnLine clears it.
    /// </summary>
    public bool CanDragLine;

    /// <summary>
    /// True while the chain rests on a timed gyro and its shape spins; while it is set, reaching
    /// another gyro breaks the chain instead of linking it.
    /// </summary>
    public bool TimeShapeStarted;

    public GameTyp GameType;

    /// <summary>
    /// Index 0 is the plain gyro image and index 1 the upgraded one that NewLevel applies once a
    /// gyro's ConnectsCount reaches ConnectsToImproveGyro.
    /// </summary>
    public AtlasUvs[] GyrosImgUVs;
    public GameObject[] Gyros3X3;
    public GameObject[] Gyros3X4;

    /// <summary>
    /// Either Gyros3X3 or Gyros3X4, chosen by the Start method; ReturnLine compares these indices
    /// with Gyro.Id.
    /// </summary>
    GameObject[] _curGyros;

    /// <summary>
    /// Indexed by bonus id 0 to 7, matching the cases in AddBonus.
    /// </summary>
    public AtlasUvs[] BonusImg;

    public GameObject Line;

    public GameObject LinePoint;

    public GameObject BadLine;

    /// <summary>
    /// Index of the next line vertex to pin. Vertices below it follow the pointer, and vertices
    /// above it hold the gyros linked so far; it starts at _maxLineConnections and drops by 2 per
    /// linked gyro.
    /// </summary>
    public int LineConnections;

    /// <summary>
    /// Two line vertices per gyro: 18 for the 9-cell board and 24 for the 12-cell board.
    /// </summary>
    int _maxLineConnections;

    /// <summary>
    /// Copy of every LineRenderer vertex, written alongside each SetPosition so the drag code can
    /// read back the last pinned gyro at LineConnections + 1.
    /// </summary>
    Vector3[] _linePositions;

    /// <summary>
    /// Most recently linked gyro; its Id selects the TaskConnects entry that lists which gyros may
    /// follow it.
    /// </summary>
    GameObject _lastGyro;

    GameObject _sparkles;

    GameObject _bonusEffect;

    GameObject _TimeShape;

    /// <summary>
    /// Number of completed levels a gyro must take part in before NewLevel upgrades its image and
    /// it starts adding 10 to each level score.
    /// </summary>
    public int ConnectsToImproveGyro;

    /// <summary>
    /// Stage count after which the bad line may start moving.
    /// </summary>
    public int StagesForBadLine;

    /// <summary>
    /// Number of stages between raises of the task's MaxConnectsLimit.
    /// </summary>
    public int StagesForAddMaxConn;

    /// <summary>
    /// Seconds left; Update counts it down and AddTime raises it.
    /// </summary>
    public float GameTime;

    /// <summary>
    /// Rises by 1 per level and falls by 1 per second; reaching 4 shows MEGA SPEED and resets it,
    /// so it only builds up when levels finish faster than one per second.
    /// </summary>
    float _playerSpeed;

    public static int CurGameScore;

    /// <summary>
    /// Score shown by AddScore's counting animation, trailing behind CurGameScore.
    /// </summary>
    int _lastScore;

    /// <summary>
    /// Seconds left on the spinning time shape; it is reset to 1 whenever a shape is placed or sent
    /// back.
    /// </summary>
    float _timeShapeTime;

    /// <summary>
    /// Index in _curGyros of the gyro picked for the time shape; its Timed flag is cleared when the
    /// shape completes.
    /// </summary>
    int _curTimedGyro;

    public int ScorePerGyro;

    /// <summary>
    /// Multiplier for the next level score; bonuses 0 to 3 raise it, and NewLevel sets it back to 1
    /// after use.
    /// </summary>
    public int GameScoreMultiply;

    public int CurLvl;

    Transform _gamePoleImg;

    GameObject _mainMenu;

    GameObject _curTimeShape;

    public GameObject CurGameTask;

    Transform _game3X3;
    Transform _game3X4;

    Transform _gameTask3X3;
    Transform _gameTask3X4;

    Transform _lvlMessage;

    Transform _timeText;
    Transform _timePointsText;

    Transform _scoreText;
    Transform _scorePointsText;

    Transform _scoreBooster;

    Transform _gamePolePivot;

    /// <summary>
    /// FixedUpdate fills this and RayHitGame; Update and StartTouchGyro read the hit as last
    /// stored, so between physics steps they see the previous hit.
    /// </summary>
    public Ray RayGame;

    public RaycastHit RayHitGame;

    /// <summary>
    /// Number of gyros in the current chain; it is compared with the task's TaskPointsId count to
    /// finish a level, and ReturnLine resets it to 0.
    /// </summary>
    int _linkedGyros;

    /// <summary>
    /// Levels completed this game; ChangeGameStage raises it together with CurLvl.
    /// </summary>
    int _gameStageCount;

    /// <summary>
    /// Stage count that must be passed before the next MaxConnectsLimit raise.
    /// </summary>
    int _nextGameStageCount;

    /// <summary>
    /// Looks up the scene objects and prefabs the game needs. The Find paths must match the child
    /// hierarchy under this object, since Transform.Find returns null otherwise.
    /// </summary>
    void Awake()
    {
        _mainMenu = GameObject.Find("MainMenu");

        _bonusEffect = (GameObject)Resources.Load("BonusEffect");

        _sparkles = (GameObject)Resources.Load("Sparkles");

        _TimeShape = (GameObject)Resources.Load("TimeShape");

        _timeText = transform.Find("GamePolePivot/TimePivot/TimeText");
        // Putting the points popup on layer 2 lets AddScore's CrossFade to it run without fading
        // out the AddScore clip, because legacy CrossFade only fades clips on its own layer.
        _timeText.parent.animation["AddTimePoints"].layer = 2;

        _timePointsText = transform.Find("GamePolePivot/TimePivot/TimePointsText");

        _scoreText = transform.Find("GamePolePivot/ScorePivot/ScoreText");
        _scoreText.parent.animation["AddScorePoints"].layer = 2;

        _scorePointsText = transform.Find("GamePolePivot/ScorePivot/ScorePointsText");

        _game3X3 = transform.Find("Game3x3");
        _game3X4 = transform.Find("Game3x4");

        _gameTask3X3 = transform.Find("GameTask3x3");
        _gameTask3X4 = transform.Find("GameTask3x4");

        _gamePoleImg = transform.Find("GamePolePivot/GamePoleImg");
        _gamePolePivot = transform.Find("GamePolePivot");

        _lvlMessage = transform.Find("GamePolePivot/LevelMessage/LevelMessageText");

        _scoreBooster = transform.Find("ScoreBooster");

        // Line material 0 takes the linked colour, so the drawn chain matches the gyros tinted
        // with Colors[0].
        Line.renderer.materials[0].color = Colors[0];

        CounterColors[0] = Colors[4];
        CounterColors[1] = Colors[5];
    }

    void Start()
    {
    }

    /// <summary>
    /// Sets up the 9-cell board: 18 line vertices, the 3x3 task with a connection limit of 3, 30
    /// seconds and 10 points per gyro. The other board is moved off to y 7 under this object, and
    /// the active one goes under the pole pivot.
    /// </summary>
    public void Start3X3()
    {
        GameType = GameTyp.G3X3;

        _maxLineConnections = 18;

        _linePositions = new Vector3[_maxLineConnections];
        Line.GetComponent<LineRenderer>().SetVertexCount(_maxLineConnections);

        CurGameTask = _gameTask3X3.gameObject;

        _curGyros = Gyros3X3;

        _game3X3.transform.parent = _gamePolePivot;
        _game3X4.transform.parent = gameObject.transform;
        _game3X4.transform.position = new Vector3(0f, 7f, 0f);

        _gamePoleImg.localScale = new Vector3(9.6f, 6f, 1f);

        _gameTask3X3.GetComponent<GameTask>().MaxConnectsLimit = 3;

        GameTime = 30f;

        ScorePerGyro = 10;

        _nextGameStageCount = StagesForAddMaxConn;

        StartGame();

        // The game starts after a 2 second delay, during which StartGame's time message is shown.
        StartCoroutine(WaitBeforeStart());
    }

    /// <summary>
    /// Same set-up as Start3X3 for the 12-cell board: 24 vertices, 40 seconds, 20 points per gyro
    /// and a wider pole image.
    /// </summary>
    public void Start3X4()
    {
        GameType = GameTyp.G3X4;

        _maxLineConnections = 24;

        _linePositions = new Vector3[_maxLineConnections];
        Line.GetComponent<LineRenderer>().SetVertexCount(_maxLineConnections);

        CurGameTask = _gameTask3X4.gameObject;

        _curGyros = Gyros3X4;

        _game3X4.transform.parent = _gamePolePivot;
        _game3X3.transform.parent = gameObject.transform;
        _game3X3.transform.position = new Vector3(0f, 7f, 0f);

        // 99 matches no gyro index, so every gyro is unlinked and whitened.
        ReturnLine(99);

        _gamePoleImg.localScale = new Vector3(12f, 6f, 1f);

        _gameTask3X4.GetComponent<GameTask>().MaxConnectsLimit = 3;

        ScorePerGyro = 20;

        GameTime = 40f;

        _nextGameStageCount = StagesForAddMaxConn;

        StartGame();

        StartCoroutine(WaitBeforeStart());
    }

    /// <summary>
    /// Resets the per-game state shared by both boards: gyro upgrade counts and images, score,
    /// stage count, level and the booster. It also shows the starting time as a message.
    /// </summary>
    void StartGame()
    {
        for (int i = 0; i < _curGyros.Length; i++)
        {
            _curGyros[i].GetComponent<Gyro>().ConnectsCount = 0;
            _curGyros[i].GetComponent<Gyro>().SetGyroImg(GyrosImgUVs[0]);
        }

        // The AudioSource is added only once, so later games reuse it; Line is the object the drag
        // loop sound plays on.
        if (Line.GetComponent<AudioSource>() == null)
        {
            Line.AddComponent<AudioSource>();
        }

        CurGameTask.GetComponent<GameTask>().Showing = true;

        CurGameScore = 0;

        _gameStageCount = 0;

        CurLvl = 1;

        ShowMessage(0, GameTime + " seconds", 1f);

        StartCoroutine(SoundManager.PlaySoundAfter(2, 1f, false, 0.5f));

        // Dashes fill the counters until WaitBeforeStart writes the score and Update starts
        // writing the time.
        _timeText.GetComponent<TextMesh>().text = "-";
        _scoreText.GetComponent<TextMesh>().text = "-";

        _scoreBooster.GetComponent<ScoreBooster>().ClearScorePoints();
    }

    /// <summary>
    /// Opens the first task and only then sets Main.GameStarted, so Update ignores input until the
    /// task exists.
    /// </summary>
    IEnumerator WaitBeforeStart()
    {
        yield return new WaitForSeconds(2f);

        CurGameTask.GetComponent<GameTask>().StartTask(1);

        _scoreText.GetComponent<TextMesh>().text = CurGameScore.ToString();

        Main.GameStarted = true;
    }

    /// <summary>
    /// Handles a press on a gyro. A valid start needs a task point without an active Counter; any
    /// task point can start a chain, because AcceptedConnects is only checked for later links. On a
    /// valid start every vertex moves to the gyro's position; on 3x3, for example, all 18 vertices
    /// move there and LineConnections becomes 16. An invalid touch shows sparkles, tints the gyro
    /// with Colors[1] and empties the booster.
    /// </summary>
    void StartTouchGyro()
    {
        if (CheckGyro(RayHitGame.collider.GetComponent<Gyro>().Id) && !RayHitGame.collider.GetComponent<Gyro>().Counter)
        {
            // Stopped and started by name because StopCoroutine with a string only stops
            // coroutines started with that string; this restarts the line texture loop.
            StopCoroutine("LineEffectAnim");
            StartCoroutine("LineEffectAnim");

            if (RayHitGame.collider.GetComponent<Gyro>().Bonus)
            {
                Instantiate(_bonusEffect, new Vector3(RayHitGame.collider.transform.position.x, RayHitGame.collider.transform.position.y, 0.8f), Quaternion.identity);

                RayHitGame.collider.GetComponent<Gyro>().CatchBonus();

                AddBonus(RayHitGame.collider.GetComponent<Gyro>().BonusId);
            }

            // A timed starting gyro begins spinning its shape at once, so the player must hold
            // there until the shape completes.
            if (RayHitGame.collider.GetComponent<Gyro>().Timed)
            {
                SoundManager.PlaySound(3, 1f, false);
                SoundManager.PlaySound(18, 1f, false);

                _curTimeShape.animation.Play("TimeShapeStart");
                TimeShapeStarted = true;
            }

            // SetCounter(false) is called on every touched gyro, whether or not the touch links
            // it.
            RayHitGame.collider.GetComponent<Gyro>().SetCounter(false);

            _lastGyro = RayHitGame.collider.gameObject;

            LineConnections = _maxLineConnections;

            for (int i = 0; i < LineConnections; i++)
            {
                Line.GetComponent<LineRenderer>().SetPosition(i, new Vector3(RayHitGame.collider.transform.position.x, RayHitGame.collider.transform.position.y, 0));

                _linePositions[i] = new Vector3(RayHitGame.collider.transform.position.x, RayHitGame.collider.transform.position.y, 0);
            }

            LinePoint.animation.Play("LinePointShow");

            // Reserves two vertices for this gyro: the one at LineConnections + 1 stays on the
            // gyro, and the one at LineConnections becomes the small offset next to it.
            LineConnections -= 2;

            RayHitGame.collider.GetComponent<Gyro>().Linked = true;
            _linkedGyros++;
            RayHitGame.collider.GetComponent<Gyro>().LerpColor(Colors[0]);

            _scoreBooster.GetComponent<ScoreBooster>().AddScorePoints(1);

            SoundManager.PlayLoopSound(14, 0.3f, false, Line);

            CanDragLine = true;
        }
        else
        {
            InstantiateSparkles(RayHitGame.collider.transform.position);
            RayHitGame.collider.GetComponent<Gyro>().SetCounter(false);
            Noise.StartNoise();
            RayHitGame.collider.GetComponent<Gyro>().LerpColor(Colors[1]);
            _scoreBooster.GetComponent<ScoreBooster>().ClearScorePoints();

            CanDragLine = false;
        }
    }

    /// <summary>
    /// Linear search of the task's TaskPointsId; an empty list gives false, so no gyro can start or
    /// extend a chain.
    /// </summary>
    bool CheckGyro(int id)
    {
        for (int i = 0; i < CurGameTask.GetComponent<GameTask>().TaskPointsId.Count; i++)
        {
            if (id == CurGameTask.GetComponent<GameTask>().TaskPointsId[i])
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Raycasts from the pointer once per physics step while a game runs and keeps the hit for
    /// Update.
    /// </summary>
    void FixedUpdate()
    {
        if (Main.GameStarted)
        {
            RayGame = Camera.main.ScreenPointToRay(Input.mousePosition);

            if (Physics.Raycast(RayGame, out RayHitGame))
            {
            }
        }
    }

    /// <summary>
    /// Per-frame loop while Main.GameStarted: time and level text, countdown, speed message, then
    /// press, drag and release handling and the time shape spin. A press on a gyro starts a chain,
    /// dragging through allowed gyros extends it, and release drops it.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            Main.Coins += 1000;
            Resources.UnloadUnusedAssets();
        }

        if (Main.GameStarted)
        {
            _timeText.GetComponent<TextMesh>().text = GameTime.ToString("0");
            _lvlMessage.GetComponent<TextMesh>().text = "level " + CurLvl;

            GameTime -= Time.deltaTime;

            // Under 5 seconds the time text flashes: red stays at 1 while green and blue ping-pong
            // between 0 and 1, so the text goes from white to red and back every half second.
            if (GameTime <= 5f)
            {
                _timeText.GetComponent<TextMesh>().renderer.material.color = new Color(1f, Mathf.PingPong(Time.time * 4f, 1f), Mathf.PingPong(Time.time * 4f, 1), 1f);
            }
            else
            {
                _timeText.GetComponent<TextMesh>().renderer.material.color = Color.white;
            }

            if (GameTime <= 0f)
            {
                EndGame();
            }

            // NewLevel raises _playerSpeed and this decays it; at one level every 0.5 seconds, for
            // example, it climbs by 0.5 per level.
            if (_playerSpeed > 0f)
            {
                _playerSpeed -= Time.deltaTime;

                if (_playerSpeed >= 4f)
                {
                    SoundManager.PlaySound(16, 1f, false);

                    ShowMessage(2.5f, "MEGA SPEED!", 1.4f);

                    _playerSpeed = 0f;
                }
            }

            // The pointer marker follows the hit point in x and y and keeps its own depth.
            LinePoint.transform.position = new Vector3(RayHitGame.point.x, RayHitGame.point.y, LinePoint.transform.position.z);

            if (Input.GetMouseButtonDown(0))
            {
                if (RayHitGame.collider.tag == "Gyro")
                {
                    StartTouchGyro();
                }
                else
                {
                    CanDragLine = false;
                }

                // Tapping the moving bad line hides it, but it also empties the booster and drops
                // any chain.
                if (RayHitGame.collider.tag == "BadLine")
                {
                    InstantiateSparkles(RayHitGame.point);
                    Noise.StartNoise();

                    RayHitGame.collider.GetComponent<BadLine>().HideBadLine();

                    _scoreBooster.GetComponent<ScoreBooster>().ClearScorePoints();
                    ReturnLine(99);

                    LinePoint.animation.Play("LinePointHide");
                }

                // Tapping the task panel closes it and places this round's bonus, time shape and
                // counter, in that order; SetCounter skips gyros that SetBonus or SetTimeShape has
                // just marked.
                if (RayHitGame.collider.tag == "GameTask")
                {
                    RayHitGame.collider.GetComponent<GameTask>().Showing = false;

                    RayHitGame.collider.animation.Play("GameTaskClose");

                    SetBonus();

                    SetTimeShape();

                    SetCounter();
                }
            }

            // Line layout while dragging: vertices above LineConnections + 1 stay on linked gyros,
            // vertex LineConnections sits 0.01 from the last gyro toward the pointer, and all
            // lower vertices follow the pointer.
            if (Input.GetMouseButton(0) && CanDragLine)
            {
                // The offset points diagonally toward the pointer's quadrant; for example, a
                // pointer to the right and below gives (0.01, -0.01). When x is exactly equal,
                // neither branch runs and the vertex keeps its previous value.
                if (RayHitGame.point.x - _linePositions[LineConnections + 1].x > 0)
                {
                    if (RayHitGame.point.y - _linePositions[LineConnections + 1].y > 0)
                    {
                        Line.GetComponent<LineRenderer>().SetPosition(LineConnections, new Vector3(0.01f, 0.01f, 0f) + _linePositions[LineConnections + 1]);

                        _linePositions[LineConnections] = new Vector3(0.01f, 0.01f, 0f) + _linePositions[LineConnections + 1];
                    }
                    else
                    {
                        Line.GetComponent<LineRenderer>().SetPosition(LineConnections, new Vector3(0.01f, -0.01f, 0f) + _linePositions[LineConnections + 1]);

                        _linePositions[LineConnections] = new Vector3(0.01f, -0.01f, 0f) + _linePositions[LineConnections + 1];
                    }
                }

                if (RayHitGame.point.x - _linePositions[LineConnections + 1].x < 0)
                {
                    if (RayHitGame.point.y - _linePositions[LineConnections + 1].y > 0)
                    {
                        Line.GetComponent<LineRenderer>().SetPosition(LineConnections, new Vector3(-0.01f, 0.01f, 0f) + _linePositions[LineConnections + 1]);

                        _linePositions[LineConnections] = new Vector3(-0.01f, 0.01f, 0f) + _linePositions[LineConnections + 1];
                    }
                    else
                    {
                        Line.GetComponent<LineRenderer>().SetPosition(LineConnections, new Vector3(-0.01f, -0.01f, 0f) + _linePositions[LineConnections + 1]);

                        _linePositions[LineConnections] = new Vector3(-0.01f, -0.01f, 0f) + _linePositions[LineConnections + 1];
                    }
                }

                for (int i = 0; i < LineConnections; i++)
                {
                    Line.GetComponent<LineRenderer>().SetPosition(i, new Vector3(RayHitGame.point.x, RayHitGame.point.y, 0));

                    _linePositions[i] = new Vector3(RayHitGame.point.x, RayHitGame.point.y, 0);
                }

                // d is the pointer's distance from the last pinned gyro. Adding it to the texture
                // x-scale makes the tiling grow with line length; material 1 also shows a quarter
                // of its texture in y, and LineEffectAnim steps through those quarters.
                float d = (new Vector3(RayHitGame.point.x, RayHitGame.point.y, 0) - _linePositions[LineConnections + 1]).magnitude;

                Line.GetComponent<LineRenderer>().material.mainTextureScale = new Vector2(_maxLineConnections + d, 1);
                Line.GetComponent<LineRenderer>().materials[1].mainTextureScale = new Vector2(_maxLineConnections + d + 19, 0.25f);

                // GyroImgRotate is set to 1 on the last linked gyro on every frame of the drag.
                if (_lastGyro != null)
                {
                    _lastGyro.GetComponent<Gyro>().GyroImgRotate = 1f;
                }

                if (RayHitGame.collider.tag == "BadLine")
                {
                    InstantiateSparkles(RayHitGame.point);

                    _scoreBooster.GetComponent<ScoreBooster>().ClearScorePoints();

                    Noise.StartNoise();

                    RayHitGame.collider.GetComponent<BadLine>().HideBadLine();

                    ReturnLine(99);

                    LinePoint.animation.Play("LinePointHide");
                }

                // Only unlinked gyros listed in the last gyro's AcceptedConnects matter here; a
                // gyro outside that list is passed over with no effect.
                if (RayHitGame.collider.tag == "Gyro")
                {
                    if (!RayHitGame.collider.GetComponent<Gyro>().Linked)
                    {
                        if (_lastGyro != null)
                        {
                            if (!TimeShapeStarted)
                            {

                                for (int g = 0; g < CurGameTask.GetComponent<GameTask>().TaskConnects[_lastGyro.GetComponent<Gyro>().Id].AcceptedConnects.Length; g++)
                                {
                                    if (RayHitGame.collider.GetComponent<Gyro>().Id == CurGameTask.GetComponent<GameTask>().TaskConnects[_lastGyro.GetComponent<Gyro>().Id].AcceptedConnects[g])
                                    {
                                        // A listed gyro that is a task point without Counter gets
                                        // linked. A listed gyro that is not a task point, or has
                                        // Counter, breaks the chain, and ReturnLine excludes it so
                                        // its Colors[1] tint stays.
                                        if (CheckGyro(RayHitGame.collider.GetComponent<Gyro>().Id) && !RayHitGame.collider.GetComponent<Gyro>().Counter)
                                        {
                                            _lastGyro = RayHitGame.collider.gameObject;

                                            // Vertices below LineConnections jump to the new gyro
                                            // before it is pinned, so the segment just drawn ends
                                            // on it.
                                            for (int i = 0; i < LineConnections; i++)
                                            {
                                                Line.GetComponent<LineRenderer>().SetPosition(i, new Vector3(RayHitGame.collider.transform.position.x, RayHitGame.collider.transform.position.y, 0));

                                                _linePositions[i] = new Vector3(RayHitGame.collider.transform.position.x, RayHitGame.collider.transform.position.y, 0);
                                            }

                                            RayHitGame.collider.GetComponent<Gyro>().SetCounter(false);

                                            LineConnections -= 2;

                                            _linkedGyros++;

                                            RayHitGame.collider.GetComponent<Gyro>().Linked = true;

                                            RayHitGame.collider.GetComponent<Gyro>().LerpColor(Colors[0]);

                                            if (RayHitGame.collider.GetComponent<Gyro>().Timed)
                                            {
                                                SoundManager.PlaySound(3, 1f, false);
                                                SoundManager.PlaySound(18, 1f, false);

                                                if (_curTimeShape != null)
                                                {
                                                    _curTimeShape.animation.Play("TimeShapeStart");
                                                }

                                                TimeShapeStarted = true;
                                            }

                                            // A level ends once the chain has as many gyros as
                                            // TaskPointsId, unless this gyro has just started a
                                            // time shape; in that case the level waits for the
                                            // shape to complete.
                                            if (_linkedGyros >= CurGameTask.GetComponent<GameTask>().TaskPointsId.Count && !TimeShapeStarted)
                                            {
                                                NewLevel();
                                            }

                                            if (RayHitGame.collider.GetComponent<Gyro>().Bonus)
                                            {
                                                Instantiate(_bonusEffect, new Vector3(RayHitGame.collider.transform.position.x, RayHitGame.collider.transform.position.y, 0.8f), Quaternion.identity);

                                                RayHitGame.collider.GetComponent<Gyro>().CatchBonus();

                                                AddBonus(RayHitGame.collider.GetComponent<Gyro>().BonusId);
                                            }

                                            _scoreBooster.GetComponent<ScoreBooster>().AddScorePoints(1);
                                        }
                                        else
                                        {
                                            _scoreBooster.GetComponent<ScoreBooster>().ClearScorePoints();
                                            InstantiateSparkles(RayHitGame.collider.transform.position);
                                            RayHitGame.collider.GetComponent<Gyro>().SetCounter(false);
                                            Noise.StartNoise();
                                            RayHitGame.collider.GetComponent<Gyro>().LerpColor(Colors[1]);
                                            ReturnLine(RayHitGame.collider.GetComponent<Gyro>().Id);

                                            LinePoint.animation.Play("LinePointHide");
                                        }

                                        // Only the first AcceptedConnects match is handled.
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                // Reaching another gyro while a time shape spins counts as leaving
                                // the timed gyro early. The chain resets, the last source in
                                // SoundManager.SoundSources stops, the shape turns back, and its
                                // timer returns to 1 second.
                                _scoreBooster.GetComponent<ScoreBooster>().ClearScorePoints();
                                SoundManager.SoundSources[SoundManager.SoundSources.Count - 1].audio.Stop();
                                ReturnLine(99);

                                LinePoint.animation.Play("LinePointHide");

                                Noise.StartNoise();

                                _curTimeShape.transform.rotation = Quaternion.Euler(Vector3.zero);
                                _curTimeShape.animation.Play("TimeShapeReturn");

                                Instantiate(_sparkles, new Vector3(RayHitGame.point.x, RayHitGame.point.y, 4f), Quaternion.identity);

                                TimeShapeStarted = false;

                                _timeShapeTime = 1f;
                                SoundManager.PlaySound(0, 1f, false);
                            }
                        }
                    }
                }
            }

            // On release, a chain being drawn is dropped with a -15 booster penalty and any
            // spinning shape is sent back; the line is reset in every case.
            if (Input.GetMouseButtonUp(0))
            {
                if (CanDragLine)
                {
                    StartCoroutine(SoundManager.StopLoopSound(Line, false));
                    SoundManager.PlaySound(15, 0.4f, false);
                    SoundManager.PlaySound(9, 1f, true);

                    _scoreBooster.GetComponent<ScoreBooster>().AddScorePoints(-15);

                    LinePoint.animation.Play("LinePointHide");

                    if (TimeShapeStarted)
                    {
                        TimeShapeStarted = false;

                        _curTimeShape.animation.Play("TimeShapeReturn");
                    }
                }

                ReturnLine(99);
            }

            // The shape's angle is -360 degrees times the seconds left, so it turns a full circle
            // as _timeShapeTime goes from 1 to 0; holding on the gyro for one second completes it.
            if (TimeShapeStarted)
            {
                _curTimeShape.transform.rotation = Quaternion.Euler(0, 0, _timeShapeTime * -360f);

                _timeShapeTime -= Time.deltaTime;

                // Completion gives 1 second, clears the gyro's Timed flag and lets the shape
                // destroy itself after its hide animation. If the chain already covers every task
                // point, the pending level ends here.
                if (_timeShapeTime <= 0f)
                {
                    StartCoroutine(AddTime(1));

                    _curGyros[_curTimedGyro].GetComponent<Gyro>().Timed = false;

                    _curTimeShape.animation.Play("TimeShapeHide");
                    _curTimeShape.AddComponent<AutoDestruct>();
                    _curTimeShape.GetComponent<AutoDestruct>().LifeTime = 1f;

                    TimeShapeStarted = false;
                    SoundManager.PlaySound(19, 0.6f, false);

                    Instantiate(_bonusEffect, new Vector3(_curTimeShape.transform.position.x, _curTimeShape.transform.position.y, 3f), Quaternion.identity);

                    if (_linkedGyros >= CurGameTask.GetComponent<GameTask>().TaskPointsId.Count)
                    {
                        NewLevel();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scores a finished chain and advances the game. Each gyro flagged in the task's ConnectsBusy
    /// gains a connection, and every upgraded gyro adds 10 points. The score is linked *
    /// ScorePerGyro * GameScoreMultiply + upgraded * 10; for example, 4 linked on 3x3 with
    /// multiplier 3 and 2 upgraded gyros gives 4*10*3 + 20 = 140, before AddScore may double it.
    /// </summary>
    void NewLevel()
    {
        // Copied first because ReturnLine below resets _linkedGyros to 0.
        int linkedGyros = _linkedGyros;

        bool improveGyro = false;

        int gyrosCount = 0;

        for (int i = 0; i < _curGyros.Length; i++)
        {
            if (CurGameTask.GetComponent<GameTask>().ConnectsBusy[i])
            {
                _curGyros[i].GetComponent<Gyro>().ConnectsCount++;

                // Equality rather than >=, so the image swap and the sound happen only on the
                // level where the count reaches the threshold.
                if (_curGyros[i].GetComponent<Gyro>().ConnectsCount == ConnectsToImproveGyro)
                {
                    improveGyro = true;

                    _curGyros[i].GetComponent<Gyro>().SetGyroImg(GyrosImgUVs[1]);
                }
            }

            if (_curGyros[i].GetComponent<Gyro>().ConnectsCount >= ConnectsToImproveGyro)
            {
                gyrosCount++;
            }
        }

        if (improveGyro)
        {
            SoundManager.PlaySound(12, 0.8f, false);
        }

        // Milestone praise at levels 100, 180, 250 and 400.
        if (CurLvl == 100)
        {
            SoundManager.PlaySound(16, 1f, false);

            ShowMessage(2f, "GOOD", 1f);
        }
        else if (CurLvl == 180)
        {
            SoundManager.PlaySound(16, 1f, false);

            ShowMessage(2f, "AWESOME", 1f);
        }
        else if (CurLvl == 250)
        {
            SoundManager.PlaySound(16, 1f, false);

            ShowMessage(2f, "UNREAL", 1f);
        }
        else if (CurLvl == 400)
        {
            SoundManager.PlaySound(16, 1f, false);

            ShowMessage(2f, "GODLIKE", 1f);
        }

        // The last linked gyro keeps its colour while the others turn white.
        ReturnLine(_lastGyro.GetComponent<Gyro>().Id);

        LinePoint.animation.Play("LinePointHide");

        StartCoroutine(SoundManager.StopLoopSound(_scoreText.gameObject, false));

        StartCoroutine(AddScore(linkedGyros * ScorePerGyro * GameScoreMultiply + gyrosCount * 10));
        // The multiplier applies to one level only.
        GameScoreMultiply = 1;

        StartCoroutine(AddTime(1));

        _playerSpeed++;

        ChangeGameStage();
    }

    /// <summary>
    /// Stops the game when time runs out. It resets the line, hides the bad line and the time
    /// shape, clears timed and counter gyros, and closes an open task. It then shows the time's up
    /// message and the score menu, pays coins and saves a new high score for the current board.
    /// </summary>
    void EndGame()
    {
        Main.GameStarted = false;

        ReturnLine(99);

        LinePoint.animation.Play("LinePointHide");

        _timeText.GetComponent<TextMesh>().renderer.material.color = Color.white;

        this.BadLine.GetComponent<BadLine>().HideBadLine();

        Destroy(_curTimeShape);

        TimeShapeStarted = false;

        for (int i = 0; i < _curGyros.Length; i++)
        {
            if (_curGyros[i].GetComponent<Gyro>().Timed)
            {
                _curGyros[i].GetComponent<Gyro>().Timed = false;
            }

            _curGyros[i].GetComponent<Gyro>().SetCounter(false);
        }

        if (CurGameTask.GetComponent<GameTask>().Showing)
        {
            CurGameTask.GetComponent<GameTask>().Showing = false;

            CurGameTask.animation.Play("GameTaskClose");
        }

        Instantiate(Resources.Load("TimeMessage"), new Vector3(0f, 0f, 9f), Quaternion.identity);
        ShowMessage(0f, "time's up", 1f);

        _mainMenu.GetComponent<MainMenu>().ShowScore();
        StopCoroutine("AddScore()");

        SoundManager.PlaySound(2, 1f, false);

        StartCoroutine(SoundManager.StopLoopSound(_scoreText.gameObject, false));

        // One coin per full 100 points, by integer division; for example, 1250 points give 12
        // coins.
        Main.SaveCoins(CurGameScore / 100);

        // High scores are kept per board; a higher score is saved and announced 2 seconds later.
        if (GameType == GameTyp.G3X3)
        {
            if (CurGameScore > Main.Score3X3)
            {
                Main.SaveScore3X3(CurGameScore);

                StartCoroutine(WaitForNewHighScore());
            }
        }
        else if (GameType == GameTyp.G3X4)
        {
            if (CurGameScore > Main.Score3X4)
            {
                Main.SaveScore3X4(CurGameScore);

                StartCoroutine(WaitForNewHighScore());
            }
        }

        _mainMenu.GetComponent<MainMenu>().ShowLastScore();
    }

    IEnumerator WaitForNewHighScore()
    {
        yield return new WaitForSeconds(2f);

        SoundManager.PlaySound(16, 1f, false);
        ShowMessage(1f, "new highscore", 1f);
    }

    /// <summary>
    /// Places sparkles at the given x and y but at a fixed depth of 2, and plays the failure sound.
    /// </summary>
    void InstantiateSparkles(Vector3 position)
    {
        Instantiate(Resources.Load("Sparkles"), new Vector3(position.x, position.y, 2f),
            Quaternion.identity);

        SoundManager.PlaySound(0, 0.8f, true);
    }

    /// <summary>
    /// Shows +score, then after 0.4 seconds adds the whole amount to CurGameScore and counts the
    /// displayed score up one point per wait. Because the total is added before the count, EndGame
    /// saves it even if the count is cut short.
    /// </summary>
    IEnumerator AddScore(int score)
    {
        // A full booster, exactly 80 points, doubles the score.
        if (_scoreBooster.GetComponent<ScoreBooster>().BoostPoints == 80)
        {
            score *= 2;
        }

        _scorePointsText.GetComponent<TextMesh>().text = "+" + score;

        _scoreText.parent.animation.Play("AddScore");
        _scoreText.parent.animation.CrossFade("AddScorePoints");

        yield return new WaitForSeconds(0.4f);

        _lastScore = CurGameScore;

        CurGameScore += score;

        // The counting sound lasts 0.01 seconds per point, for example 1.4 seconds for 140 points.
        StartCoroutine(SoundManager.PlayLoopSoundTimed(7, 0.6f, false, 0.01f * score, _scoreText.gameObject));

        for (int i = 0; i < score; i++)
        {
            _lastScore++;

            _scoreText.GetComponent<TextMesh>().text = _lastScore.ToString();

            // WaitForSeconds resumes no sooner than the next frame, so the count usually moves
            // about one point per frame.
            yield return new WaitForSeconds(0.005f);

            if (!Main.GameStarted)
            {
                break;
            }
        }

        // Sets the exact total whether the loop ran to the end or stopped because the game ended.
        _scoreText.GetComponent<TextMesh>().text = CurGameScore.ToString();
    }

    /// <summary>
    /// Plays the +time popup and adds the seconds after 0.2 seconds, but only if the game is still
    /// running, so time gained as the clock runs out is dropped.
    /// </summary>
    IEnumerator AddTime(int time)
    {
        _timePointsText.GetComponent<TextMesh>().text = "+" + time;

        _timeText.parent.animation.Stop();
        _timeText.parent.animation.Play("AddTime");
        _timeText.parent.animation.CrossFade("AddTimePoints");

        yield return new WaitForSeconds(0.2f);

        if (Main.GameStarted)
        {
            GameTime += time;
        }
    }

    /// <summary>
    /// Applies a caught bonus: ids 0 to 3 add 1 to 4 to the multiplier, ids 4 to 6 add 2 to 4
    /// seconds, and id 7 saves one coin. Any other id only plays the sound.
    /// </summary>
    void AddBonus(int id)
    {

        switch (id)
        {
            case 0:
                GameScoreMultiply += 1;
                break;
            case 1:
                GameScoreMultiply += 2;
                break;
            case 2:
                GameScoreMultiply += 3;
                break;
            case 3:
                GameScoreMultiply += 4;
                break;

            case 4:
                StartCoroutine(AddTime(2));
                break;
            case 5:
                StartCoroutine(AddTime(3));
                break;
            case 6:
                StartCoroutine(AddTime(4));
                break;

            case 7:
                Main.SaveCoins(1);
                break;
        }

        SoundManager.PlaySound(4, 1f, false);
    }

    /// <summary>
    /// Clears any previous bonus and, one round in four, puts a new one on a random cell. Half of
    /// those draw a multiplier id from 0 up to the number of TradeBought entries 0 to 2 that are
    /// set; with one bought, for example, the id is 0 or 1. The other half draw a time or coin id
    /// from entries 3 to 5.
    /// </summary>
    void SetBonus()
    {
        for (int i = 0; i < _curGyros.Length; i++)
        {
            if (_curGyros[i].GetComponent<Gyro>().Bonus)
            {
                _curGyros[i].GetComponent<Gyro>().DeleteBonus();
            }
        }

        // Random.Range with ints excludes the upper bound, so this is true one time in four.
        if (Random.Range(0, 4) == 0)
        {
            int rd;

            // Cell count of the board: 9, 12, or 16 for the remaining type.
            if (GameType == GameTyp.G3X3)
            {
                rd = Random.Range(0, 9);
            }
            else if (GameType == GameTyp.G3X4)
            {
                rd = Random.Range(0, 12);
            }
            else
            {
                rd = Random.Range(0, 16);
            }

            if (Random.Range(0, 2) == 0)
            {
                int tradeCount = 0;

                for (int g = 0; g < 3; g++)
                {
                    if (Main.TradeBought[g])
                    {
                        Debug.Log("Added");
                        tradeCount++;
                    }
                }

                int bonusId = Random.Range(0, tradeCount + 1);

                Debug.Log(bonusId);

                _curGyros[rd].GetComponent<Gyro>().SetBonus(BonusImg[bonusId].AtlasUv, bonusId);
            }
            else
            {
                int tradeCount = 0;

                for (int i = 3; i < 6; i++)
                {
                    if (Main.TradeBought[i])
                    {
                        tradeCount++;
                    }
                }

                // Time and coin bonuses are ids 4..4+tradeCount. Id 7 (a coin) can come up only when all
                // three later trades are bought.
                int bonusId = Random.Range(4, tradeCount + 5);

                Debug.Log(bonusId);

                _curGyros[rd].GetComponent<Gyro>().SetBonus(BonusImg[bonusId].AtlasUv, bonusId);
            }
        }
    }

    /// <summary>
    /// From level 81 on, removes the previous time shape and clears Timed flags, then one round in
    /// five places a new shape on a random cell. If that cell holds a bonus, no shape is placed
    /// this round, though _curTimedGyro already points to the cell.
    /// </summary>
    void SetTimeShape()
    {
        if (CurLvl > 80)
        {
            Destroy(_curTimeShape);

            for (int i = 0; i < _curGyros.Length; i++)
            {
                if (_curGyros[i].GetComponent<Gyro>().Timed)
                {
                    _curGyros[i].GetComponent<Gyro>().Timed = false;
                }
            }

            if (Random.Range(0, 5) == 0)
            {
                _timeShapeTime = 1f;

                int rd;

                if (GameType == GameTyp.G3X3)
                {
                    rd = Random.Range(0, 9);
                }
                else if (GameType == GameTyp.G3X4)
                {
                    rd = Random.Range(0, 12);
                }
                else
                {
                    rd = Random.Range(0, 16);
                }

                _curTimedGyro = rd;

                if (_curGyros[rd].GetComponent<Gyro>().Bonus)
                {
                    return;
                }

                _curGyros[rd].GetComponent<Gyro>().Timed = true;

                // Spawned at the cell's x and y at depth 1; Update spins it while TimeShapeStarted
                // is set.
                _curTimeShape = (GameObject)Instantiate(_TimeShape, new Vector3(_curGyros[rd].transform.position.x,
                    _curGyros[rd].transform.position.y,
                    1f), Quaternion.identity);
            }
        }
    }

    /// <summary>
    /// From level 121 on, one round in six sets a counter on a random cell. The round is skipped if
    /// that cell is already timed, counter-active or carrying a bonus.
    /// </summary>
    void SetCounter()
    {
        if (CurLvl > 120 && Random.Range(0, 6) == 0)
        {
            int rd;

            if (GameType == GameTyp.G3X3)
            {
                rd = Random.Range(0, 9);
            }
            else if (GameType == GameTyp.G3X4)
            {
                rd = Random.Range(0, 12);
            }
            else
            {
                rd = Random.Range(0, 16);
            }

            if (_curGyros[rd].GetComponent<Gyro>().Timed || _curGyros[rd].GetComponent<Gyro>().CounterActve || _curGyros[rd].GetComponent<Gyro>().Bonus)
            {
                return;
            }

            _curGyros[rd].GetComponent<Gyro>().SetCounter(true);
        }
    }

    /// <summary>
    /// Moves to the next level: raises CurLvl and the stage count, sometimes raises the task's
    /// connection limit and starts the bad line, then shows and starts a new task.
    /// </summary>
    void ChangeGameStage()
    {
        SoundManager.PlaySound(8, 1f, false);

        CurLvl += 1;
        _gameStageCount++;

        _lvlMessage.parent.animation.Play("LevelMessageRe");

        // The test is strictly greater, so with StagesForAddMaxConn at 5 the limit rises on stages
        // 6, 11, 16 and so on. It is capped at the cell count, 9 or 12.
        if (_gameStageCount > _nextGameStageCount)
        {
            _nextGameStageCount += StagesForAddMaxConn;

            if (GameType == GameTyp.G3X3)
            {
                if (CurGameTask.GetComponent<GameTask>().MaxConnectsLimit < 9)
                {
                    CurGameTask.GetComponent<GameTask>().MaxConnectsLimit += 1;
                }
            }

            if (GameType == GameTyp.G3X4)
            {
                if (CurGameTask.GetComponent<GameTask>().MaxConnectsLimit < 12)
                {
                    CurGameTask.GetComponent<GameTask>().MaxConnectsLimit += 1;
                }
            }
        }

        // After StagesForBadLine stages, each level has a one in eight chance to start the bad
        // line if it is not already running, with a random argument from 0 to 4.
        if (_gameStageCount >= StagesForBadLine && !this.BadLine.GetComponent<BadLine>().Enabled && Random.Range(0, 8) == 0)
        {
            this.BadLine.GetComponent<BadLine>().StartMoving(Random.Range(0, 5));
        }

        CurGameTask.GetComponent<GameTask>().Showing = true;
        CurGameTask.GetComponent<GameTask>().StartTask(1);

        SoundManager.PlaySound(15, 0.3f, false);
    }

    /// <summary>
    /// Clears the chain: unlinks every gyro, whitens all except exeptGyro and counter-active ones,
    /// collapses every vertex to the origin and stops the drag sound. exeptGyro is compared with
    /// the array index, so 99 excludes none.
    /// </summary>
    void ReturnLine(int exeptGyro)
    {
        CanDragLine = false;

        _linkedGyros = 0;

        for (int i = 0; i < _curGyros.Length; i++)
        {
            _curGyros[i].GetComponent<Gyro>().Linked = false;

            if (i != exeptGyro && !_curGyros[i].GetComponent<Gyro>().CounterActve)
            {
                _curGyros[i].GetComponent<Gyro>().LerpColor(Color.white);
            }
        }

        for (int i = 0; i < _maxLineConnections; i++)
        {
            Line.GetComponent<LineRenderer>().SetPosition(i, Vector3.zero);
        }

        StartCoroutine(SoundManager.StopLoopSound(Line, false));
    }

    /// <summary>
    /// Moves line material 1 through four texture bands, stepping the y offset from 0.25 to 1 every
    /// 0.08 seconds. The loop never ends on its own; StartTouchGyro restarts it by name.
    /// </summary>
    IEnumerator LineEffectAnim()
    {
        while (true)
        {
            Line.GetComponent<LineRenderer>().materials[1].mainTextureOffset = new Vector2(0, 0.25f);
            yield return new WaitForSeconds(0.08f);
            Line.GetComponent<LineRenderer>().materials[1].mainTextureOffset = new Vector2(0, 0.50f);
            yield return new WaitForSeconds(0.08f);
            Line.GetComponent<LineRenderer>().materials[1].mainTextureOffset = new Vector2(0, 0.75f);
            yield return new WaitForSeconds(0.08f);
            Line.GetComponent<LineRenderer>().materials[1].mainTextureOffset = new Vector2(0, 1);
            yield return new WaitForSeconds(0.08f);
        }
    }

    /// <summary>
    /// Spawns a TimeMessage prefab at the given height, sets its text and the playback speed of its
    /// TimeMessageShow clip, then plays its default animation.
    /// </summary>
    public void ShowMessage(float posByY, string text, float animSpeed)
    {
        GameObject timeMessage = (GameObject)Instantiate(Resources.Load("TimeMessage"), new Vector3(0f, posByY, 9f), Quaternion.identity);

        timeMessage.animation["TimeMessageShow"].speed = animSpeed;

        timeMessage.transform.Find("TimeMessageText").GetComponent<TextMesh>().text = text;

        timeMessage.animation.Play();
    }

    /// <summary>
    /// Board layouts; the random cell picks use 9, 12 and 16 cells for them, in this order.
    /// </summary>
    public enum GameTyp
    {
        G3X3,
        G3X4,
        G4X4
    }
}
