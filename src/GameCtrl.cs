/*
 * Runs a lane-hopping game. Start builds ten roads, each holding a row of ten cars that CarNpc
 * drives sideways. Each mouse press moves the player one lane forward along an iTween arc. A
 * trigger or controller hit on a Cube-tagged child counts as a landing: the player is parented to
 * that car and either scores or, if too near the edge, tips off. JumpEnd ends the game when no
 * cube was touched, and so does drifting outside x -6..7. doGameOver saves scores, briefly pauses
 * cars through Global, shows the UI and hides the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GameCtrl : MonoBehaviour {
    public GameObject firstCube;
    public GameObject[] cubeList;
    public GameObject roadPrefab;
    public GameObject lastRoad;
    public GameObject propPrefab;
    public GameObject starEffPrefab;
    public GameObject imgScorePrefab;
    public UICtrl ui;

    public AudioClip jumpClip;
    public AudioClip deadClip;
    public AudioClip propClip;

    public Vector3 targetPos;
    public Vector3 topPos;

    /// <summary>
    /// Score for this run. It is copied to Global.score and compared with the stored best in
    /// saveScore.
    /// </summary>
    int score;
    bool haveGrounded = false;
    CharacterController char_ctrl;
    Vector3 startPos;
    Vector3 endPos;
    /// <summary>
    /// Set on landing and cleared on each press. Both collision handlers check it so that one hop
    /// scores at most once, and JumpEnd reads it to detect a miss.
    /// </summary>
    bool inCube = false;
    /// <summary>
    /// The car being ridden, which is the parent of the cube that was hit.
    /// </summary>
    GameObject onCube;
    float offx;
    bool isFirstJump = true;
    /// <summary>
    /// Count of roads built so far. addRandomCube reads it before it is incremented, so only the
    /// first six roads get the easy layout.
    /// </summary>
    int totalRoadNum = 0;
    // Use this for initialization
    void Start () {
        // The start platform slides to z 0 in 0.2 s, and only then does firstOutOver lift the
        // player to y 0.5.
        firstCube.transform.DOMoveZ(0, 0.2f).OnComplete(firstOutOver);
        char_ctrl = gameObject.GetComponent<CharacterController>();
        startPos = endPos = transform.position;
        // All ten lanes are built up front, from z 2.5 to z 25.
        for (int i = 0; i < 10; i++) {
            addNewRoad();
        }
    }

    void firstOutOver() {
        transform.DOMoveY(0.5f,0.5f);
    }

    void addNewRoad()
    {
        GameObject road = Instantiate(roadPrefab);
        if (lastRoad == null)
        {
            // Lane k sits at z = k * step, so the first lane is at 2.5, the next at 5, and so on.
            road.transform.position = new Vector3(0, 0, step);
        }
        else
        {
            // Later roads keep the prefab's x and y and are placed one step further in z than the
            // previous road.
            Vector3 t = road.transform.position;
            t.z = lastRoad.transform.position.z + step;
            road.transform.position = t;
        }
        road.AddComponent<MoveRoad>();

        // The next call uses lastRoad as its z reference, so it must be updated here.
        lastRoad = road;
        addRandomCube(road);
        // Alternates between 2 (left) and 3 (right), so neighbouring roads move in opposite
        // directions.
        lastDir = lastDir == 2 ? 3 : 2;
        totalRoadNum++;
    }

    int lastDir = 2;//0up,1down,2left,3right
    /// <summary>
    /// Lane index of the next landing, whose z is jumpNum * step. It starts at 1, the lane at z
    /// 2.5, and rises only on a clean landing.
    /// </summary>
    int jumpNum = 1;
    float step = 2.5f;
    const int incubeNum = 10;//默认cube数量
    const int randInt = 2;//每次随机范围
    void addRandomCube(GameObject road)
    {
        // Whole-unit gap between cars, from 1 to 3 because the int overload excludes 4.
        int off = Random.Range(randInt - 1, 4);
        float lastx = 0;
        // x where laying out the row begins: -20 to -1 for rows moving left, 0 to 19 for rows
        // moving right.
        if (lastDir == 2)
        {
            lastx = Random.Range(-20, 0);
        }
        else if (lastDir == 3)
        {
            lastx = Random.Range(0, 20);
        }
        float carSpeed = 2f;
        if (lastDir == 3) {
            carSpeed = 5f;
        }
        float z = road.transform.position.z;
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < incubeNum; i++)
        {
            int r = Random.Range(0, cubeList.Length);
            // The first six roads use only prefabs 2 and 1, split 70/30, with slow cars and a gap
            // of 1. This means cubeList needs at least three entries.
            if (totalRoadNum <= 5) {
                if (Random.Range(0, 100) < 70)
                {
                    r = 2;
                }
                else {
                    r = 1;
                }
                carSpeed = 2f;
                off = 1;
            }
            else
            {
                // On later roads, nine picks in ten are prefab 0 or 1, and the rest may be any
                // prefab.
                if (Random.Range(0, 100) < 90)
                {
                    r = Random.Range(0, 2);
                }
                else {
                    r = Random.Range(0, cubeList.Length);
                }
            }

            GameObject obj = GameObject.Instantiate(cubeList[r]);
            obj.name = "cube_" + i;
            
            obj.transform.SetParent(road.transform);
            BodySize bs = obj.GetComponent<BodySize>();
            // body_x is a full width, while CarNpc works with half widths.
            float bodyx = bs.body_x / 2f;
            CarNpc ct = obj.AddComponent<CarNpc>();
            
            
            ct.my_half_width = bodyx;
            ct.idx = i;


            ct.speed = carSpeed;
            ct.dir = lastDir;


            // Points per prefab index are 1 for index 2, 2 for index 1 and 4 for index 0. Any
            // other index keeps the default of 0.
            if (r == 2)
            {
                ct.score = 1;
            }
            else if (r == 1)
            {
                ct.score = 2;
            }
            else if (r == 0)
            {
                ct.score = 4;
            }

            // Cars are laid edge to edge plus the gap. For example, with lastx -10, body_x 2 and
            // off 2, the centre is at -9 and the next lastx is -6, so the row grows toward +x and
            // each car resets once it passes -20.
            if (lastDir == 2)
            {
                obj.transform.position = new Vector3(lastx + bodyx, -0.505f, z);
                ct.end_x = -20;
                lastx = obj.transform.position.x + bodyx + off;
            }
            else if (lastDir == 3)
            {
                // Mirror of the left-moving case: the row grows toward -x and cars reset once they
                // pass 20.
                obj.transform.position = new Vector3(lastx - bodyx, -0.505f, z);
                ct.end_x = 20;
                lastx = obj.transform.position.x - bodyx - off;
            }

            list.Add(obj);
        }

        // Front links need the whole row, so they are set in a second pass. Each car also has a
        // 20% chance of a prop above it, parented so that it rides along.
        for (int i = 0; i < list.Count; i++) {
            GameObject t = list[i];
            getFrontCubeFromList(t, list);

            if (Random.Range(0, 100) < 20)
            {
                GameObject prop = GameObject.Instantiate(propPrefab);
                prop.transform.position = new Vector3(t.transform.position.x, 0.7f, t.transform.position.z);
                prop.transform.SetParent(t.transform);
            }
        }
    }

    /// <summary>
    /// Links car k to list[k-1] and car 0 to the last car, forming a ring. In a left-moving row car
    /// 0 is leftmost, reaches end_x first and is moved behind the rightmost car, so the row keeps
    /// cycling. This relies on idx matching the list position.
    /// </summary>
    void getFrontCubeFromList(GameObject cube, List<GameObject> list)
    {
        CarNpc cube_c = cube.GetComponent<CarNpc>();

        for (int i = 0; i < list.Count; i++) {
            GameObject t = list[i];
            CarNpc cc = t.GetComponent<CarNpc>();
            if (cube_c.idx == 0 && i == list.Count - 1) {
                cube_c.frontCube = t;
                cube_c.other_half_width = cc.my_half_width;
            }else if (cube_c.idx == (i+1)) {
                cube_c.frontCube = t;
                cube_c.other_half_width = cc.my_half_width;
            }
            
        }
    }

    void getFrontCube(GameObject cube, GameObject road)
    {
        CarNpc cube_c = cube.GetComponent<CarNpc>();
        Transform[] tList = road.GetComponentsInChildren<Transform>();
        for (int i = 0; i < tList.Length; i++) {
            GameObject t = tList[i].gameObject;
            if (cube_c.idx == 0 && i == tList.Length-1) {
                cube_c.frontCube = t;
            }else if (cube_c.idx == i) {
                cube_c.frontCube = t;
            }
        }
    }
    void RemoveFirstCube() {
        Destroy(firstCube);
    }

    void Update33() {
        if (Global.isFirst)
            return;
        if (Global.gameOver)
            return;

        if (inCube)
            goWithCube();

        if (char_ctrl.isGrounded)
        {
            moveDirection = new Vector3(0, 0, 0);
            if (!haveGrounded)
            {
                startPos = transform.position;
                transform.position = endPos;
            }
            haveGrounded = true;
            if (Input.GetButtonUp("Fire1"))
            {
                if (isFirstJump) {
                    isFirstJump = false;
                    firstCube.transform.DOMoveZ(firstCube.transform.position.z - 15, 1).OnComplete(RemoveFirstCube);
                }
                
                AudioSource.PlayClipAtPoint(jumpClip, transform.position);
                haveGrounded = false;
                moveDirection = transform.TransformDirection(Vector3.forward);
                setEndPos();
                moveDirection.y = 10;
                inCube = false;
            }
        }
        //capsule & colider
        moveDirection.y -= 1;        
        char_ctrl.Move(moveDirection * Time.deltaTime);

        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Lerp(transform.position.z, endPos.z, 0.2f));

        if (transform.position.y < 0)
        {
            doGameOver();
        }
    }


    Vector3 moveDirection = Vector3.zero;
    Vector3[] paths = new Vector3[3];

    

    void Update() {
        if (Global.isFirst)
            return;
        if (Global.gameOver)
            return;

        // A press starts a hop at once, even in mid-flight. Clearing inCube lets the coming
        // landing register.
        if (Input.GetMouseButtonDown(0)) {
            if (isFirstJump)
            {
                isFirstJump = false;
                // The first hop slides the start platform 15 units back and destroys it after 1 s.
                firstCube.transform.DOMoveZ(firstCube.transform.position.z - 15, 1).OnComplete(RemoveFirstCube);
            }
            AudioSource.PlayClipAtPoint(jumpClip, transform.position);
            // Detaching stops the previous car from carrying the player during the hop.
            transform.SetParent(null);
            print("--------------jumpNum:" + jumpNum + "---------------z:" + transform.position.z);
            // The path runs from take-off at y 0.5, to a 1.5-high apex half a step on, to a
            // landing on lane jumpNum. From z 2.5 with jumpNum 2, the points are at z 2.5, 3.75
            // and 5.
            paths[0] = new Vector3(transform.position.x, 0.5f, transform.position.z);
            paths[1] = new Vector3(transform.position.x, 1.5f, transform.position.z + step / 2);
            paths[2] = new Vector3(transform.position.x, 0.5f, jumpNum * step);
            // The path takes 0.3 s at linear speed, and when it finishes iTween calls JumpEnd on
            // this object.
            iTween.MoveTo(gameObject, iTween.Hash("path", paths, "movetopath", true, "orienttopath", false, "time", 0.3f, "easetype", iTween.EaseType.linear, "oncomplete", "JumpEnd"));
            inCube = false;
        }

        // Being carried past x 7 or -6 ends the game with a camera shake.
        if (transform.position.x > 7 || transform.position.x < -6) {
            Camera.main.DOShakePosition(0.5f, 0.5f, 10, 90);
            doGameOver();
        }
    }

    /// <summary>
    /// If no cube was touched during the hop, the player came down in a gap.
    /// </summary>
    void JumpEnd() {
        if (!inCube)
            doGameOver();    
    }

    void moveOver() {
        print("----------moveOver");
    }

    /// <summary>
    /// Raises the stored headIdx by one, capped at 25. A missing key reads as 0.
    /// </summary>
    void openNewPlayer() {
        int num = PlayerPrefs.GetInt("headIdx");
        if (num < 25)
        {
            num += 1;
            PlayerPrefs.SetInt("headIdx", num);
        }
    }

    void saveScore() {
        int bestScore = PlayerPrefs.GetInt("bestScore");
        if (score > bestScore) {
            PlayerPrefs.SetInt("bestScore", score);
        }
        Global.score = score;
    }

    /// <summary>
    /// deadNum runs 1, 2, 3 and is reset to 0 on the next death, so while the app runs
    /// openNewPlayer fires on deaths 3, 7, 11 and so on.
    /// </summary>
    void doGameOver() {
        Global.deadNum++;
        if (Global.deadNum > 3) {
            Global.deadNum = 0;
        }
        saveScore();
        if (Global.deadNum == 3)
        {
            openNewPlayer();
        }
        // Setting gameOver here stops Update, the collision handlers and FollowTarget from acting
        // again.
        Global.gameOver = true;
        AudioSource.PlayClipAtPoint(deadClip, transform.position);        
        transform.DOMoveY(-3, 1);
        StartCoroutine(hidePlayer());
    }

    /// <summary>
    /// Cars freeze for 0.5 s while the player sinks. The game-over UI then shows, and the player is
    /// deactivated a second later.
    /// </summary>
    IEnumerator hidePlayer()
    {
        Global.pause = true;
        yield return new WaitForSeconds(0.5f);
        Global.pause = false;
		ui.showOverUI();
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
    }

    void setEndPos() {
        endPos = new Vector3(startPos.x, startPos.y, jumpNum * step);
    }

    void OnControllerColliderHit(ControllerColliderHit hit) {
        if (Global.gameOver || inCube)
            return;
        if (hit.gameObject.tag == "Cube")
        {
            inCube = true;
            standOnCube(hit.gameObject);
        }
    }
    
    void goWithCube() {
        transform.position = new Vector3(onCube.transform.position.x + offx, transform.position.y, transform.position.z);
        if (transform.position.x > 7 || transform.position.x < -6)
        {
            Camera.main.DOShakePosition(0.5f, 0.5f, 10, 90);
            doGameOver();
        }
    }

    /// <summary>
    /// Flashes the hit cube white for 0.2 s, then restores its previous colour.
    /// </summary>
    IEnumerator showCubeEff(GameObject cube) {
        MeshRenderer mr = cube.GetComponent<MeshRenderer>();
        Color old = mr.material.color;
        mr.material.color = Color.white;
        yield return new WaitForSeconds(0.2f);
        mr.material.color = old;
    }

    void standOnCube(GameObject cube) {
        StartCoroutine(showCubeEff(cube)); 
        // The hit object is a child, and its parent holds CarNpc and is the car that moves.
        onCube = cube.transform.parent.gameObject;        
        CarNpc cpc = onCube.GetComponent<CarNpc>();

        // Horizontal offset of the player from the hit cube, recorded at landing.
        offx = transform.position.x - cube.transform.position.x;
        endPos = transform.position;
        // Parenting makes the player ride along with the car.
        transform.SetParent(onCube.transform);
        // As landing feedback, dips the car to y -0.7 and back to -0.5 over 0.4 s.
        Sequence seq = DOTween.Sequence();
        seq.Append(onCube.transform.DOMoveY(-0.7f, 0.2f));
        seq.Append(onCube.transform.DOMoveY(-0.5f, 0.2f));

        // Landing within 0.2 of the car's edge tips the player off. For a half width of 1, the
        // limit is 0.8, so a landing 0.9 to the right rotates the player to z -180 and ends the
        // game.
        if (Mathf.Abs(transform.position.x - cube.transform.position.x) >= (cpc.my_half_width-0.2f)){
            if (transform.position.x > cube.transform.position.x) {
                transform.DORotate(new Vector3(0, 0, -180), 1);
            }
            else
            {
                transform.DORotate(new Vector3(0, 0, 180), 1);
            }
            doGameOver();
        }
        else {
            // Advancing jumpNum aims the next hop at the following lane.
            jumpNum++;
            score+=cpc.score;
            ui.showNum(score);

            showScoreImage(cpc.score);
        }
    }

    
    /// <summary>
    /// Spawns the score popup near the player, jittered by up to 0.5 in x and around height 1, and
    /// hands it the points.
    /// </summary>
    void showScoreImage(int n) {
        GameObject obj = Instantiate(imgScorePrefab);

        Vector3 p = transform.position;
        p.x = p.x + Random.Range(-0.5f,0.5f);
        p.y = 1f+ Random.Range(-0.5f, 0.5f);

        obj.transform.position = p;
        RemoveTxt rt = obj.GetComponent<RemoveTxt>();
        rt.score = n;
    }
    void reSetY() {
        Vector3 tp = transform.position;
        tp.y = 0.5f;
        transform.position = tp;
    }

    

    /// <summary>
    /// A Cube trigger lands the player just like a controller hit. A Star pickup adds 4 points,
    /// plays a sound, spawns an effect that is removed after 3 s, and destroys the star.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (Global.gameOver || inCube)
            return;
        if (collider.tag == "Cube")
        {
            inCube = true;
            standOnCube(collider.gameObject);
        }
        else if(collider.tag == "Star")
        {
            AudioSource.PlayClipAtPoint(propClip, transform.position);
            GameObject obj = GameObject.Instantiate(starEffPrefab);
            obj.transform.position = transform.position;
            Destroy(obj, 3);
            Destroy(collider.gameObject);
            score += 4;
            ui.showNum(score);
            showScoreImage(4);
        }
    }
    
}
