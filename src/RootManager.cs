/*
 * Runs the root gameplay loop through a static instance that other scripts use. Roots register
 * themselves into the roots list. Each frame the cursor is hit-tested against every root to pick
 * currentRoot, and a click splits it or cuts it at the cursor. Each physics step finds roots whose
 * position lies on another root's line and kills them, and tracks the greatest depth reached for
 * the score. RoomTransition moves the camera to the next level chunk, clears every root and spawns
 * a fresh runner. The game ends once the list is empty, except while a transition is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ext;
using UnityEngine;
using Random = UnityEngine.Random;

public class RootManager : MonoBehaviour
{
    /// <summary>
    /// Static instance reached by other scripts; the first Awake to run claims it.
    /// </summary>
    public static RootManager rootDaddy;
    public List<RootSelector> roots = new List<RootSelector>();
    public RootSelector currentRoot;
    public RootControl roomTransitionRootControl;
    public bool checkRoots;
    
    public GameObject runnerPrefab;
    public LevelChunkManager levelChunkManager;

    /// <summary>
    /// -1 means no root has started yet; the first root to start replaces it with its own y
    /// position.
    /// </summary>
    public float startingRootDepth = -1;
    public float deepestRoot = 0.0f;

    private float scoreMutiplier = 1000.0f;
    /// <summary>
    /// Depth in world units scaled by 1000 and truncated, so a deepest root 2.5 units down gives
    /// 2500.
    /// </summary>
    public int Score
    {
        get
        {
            return (int) (deepestRoot * scoreMutiplier);
        }
    }

    public bool isTransitioning;

    private void Awake()
    {
        if (rootDaddy == null)
        {
            rootDaddy = this;
        }
        else if (rootDaddy == this)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        // Runs before the input checks so that a click acts on the root under the cursor in this
        // same frame.
        CheckForRoots();
        if (currentRoot != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                currentRoot.rootControl.Split();
            }
            else if (Input.GetMouseButtonDown(1))
            {
                // The cursor's screen position is converted to a world point so Cut can find the
                // place on the line.
                currentRoot.rootControl.Cut(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            }
        }   
    }
    
    private void FixedUpdate()
    {
        // Collisions are checked before depth, so a root killed in this step no longer adds to the
        // score.
        CheckOtherRoots();
        CheckForDeepestRoot();
    }

    /// <summary>
    /// Every root is tested and recoloured. If several roots are under the cursor, the last one in
    /// list order becomes currentRoot.
    /// </summary>
    private void CheckForRoots()
    {
        var isCursorOnRoot = false;
        foreach (var root in roots)
        {
            var mousePoint = Camera.main!.ScreenToWorldPoint(Input.mousePosition);
            var lineIsSelected = root.PointLiesOnLine(mousePoint);

            isCursorOnRoot = lineIsSelected || isCursorOnRoot;
            
            if(lineIsSelected)
                currentRoot = root;
            
            root.SetRootColors(lineIsSelected);
        }

        // With no root under the cursor, clicks do nothing until one is hovered again.
        if (!isCursorOnRoot)
        {
            currentRoot = null;
        }
    }

    private void CheckOtherRoots()
    {
        // The inner loop walks a copy, so removing rootOne from roots does not change the list
        // being searched for hits.
        var rootsWithCheck = new List<RootSelector>(roots);
        foreach (var rootOne in roots)
        {
            foreach (var rootTwo in rootsWithCheck)
            {
                // Roots are matched by their control, so a root never counts as hitting itself.
                // The test is whether rootOne's position lies on another root's line.
                if (rootTwo.rootControl != rootOne.rootControl &&
                    rootTwo.PointLiesOnLine(rootOne.transform.position))
                {
                    if (rootOne.rootControl.canCollideWithRoots)
                    {
                        Debug.Log($"{rootOne} collided");
                        rootOne.rootControl.rootState = RootState.DED;
                        rootOne.rootControl.RootTargeter.Hide();
                        rootOne.rootControl.SetEdgeCollider(rootOne.rootControl.lineRenderer);
                        rootOne.rootControl.boxCollider.enabled = false;
                        rootOne.rootControl.edgeCollider.enabled = true;
                        rootOne.rootControl.rootSelector.SetRootColors(false);
                        // Removing from roots inside its own foreach is only allowed because of
                        // the return below: at most one root dies per physics step, and any others
                        // are caught in later steps.
                        roots.Remove(rootOne);
                        CheckForEndOfGame();
                        return;
                    }
                }
            }
        }
    }

    private void CheckForDeepestRoot()
    {
        // Depth is measured only after the first root has set the starting height.
        if (startingRootDepth == -1)
        {
            return;
        }

        foreach (var root in roots)
        {
            // The distance is absolute, so a start at y 0 and a root at y -3.2 give 3.2.
            // deepestRoot only ever grows.
            var rootDepth = Math.Abs(startingRootDepth - root.rootControl.gameObject.transform.position.y);
            
            if (rootDepth > deepestRoot)
            {
                deepestRoot = rootDepth;
            }
        }
    }

    public void AddToRoots(RootSelector rootSelector)
    {
        roots.Add(rootSelector);
    }

    public void RemoveFromRoots(RootControl rootControl)
    {
        var rootSelector = rootControl.gameObject.GetComponent<RootSelector>();
        roots.Remove(rootSelector);
        // Hover is only tracked for listed roots; left set, any later right-click would cut this root
        // and all below it.
        rootControl.mouseHover = false;
    }

    public async Task RoomTransition(RootControl rootControl)
    {
        // A non-null roomTransitionRootControl means a transition is already running, so repeated
        // triggers before it finishes are ignored.
        if (roomTransitionRootControl != null)
        {
            return;
        }

        // Stays true until the new runner exists, so CheckForEndOfGame cannot end the game while
        // roots is being emptied.
        isTransitioning = true;
        
        // The next runner's speed is the triggering root's speed plus the per-level increase.
        GameManager.gameDaddy.currentRunnerSpeed = rootControl.movementSpeed;
        GameManager.gameDaddy.currentRunnerSpeed += GameManager.gameDaddy.speedPerLevelIncrease;
        
        Debug.Log($"doing room transition for {rootControl}");
        roomTransitionRootControl = rootControl;
        
        // Every listed root, including the one that triggered this, stops before the await lets
        // other frames run.
        foreach (var root in roots)
        {
            root.rootControl.rootState = RootState.DED;
        }

        // Position and rotation are read before the await, so the new runner spawns where the
        // triggering root was at that moment.
        var runnerRotation = rootControl.transform.rotation;
        var runnerPosition = rootControl.transform.position;

        Debug.Log("runner position is: " + runnerPosition);
        
        // Currently generating the next chunk onto the root manager allows the chunk to see us
        // This means the rooms will generate before we move farther into the map
        rootDaddy.levelChunkManager.GenerateNextChunk();
        var levelChunks = rootDaddy.levelChunkManager.GetChunks();
        // After a new chunk is generated, the second-to-last chunk is the one before it, and the
        // camera moves to its height over 0.75 seconds.
        var levelChunk = levelChunks[^2];
      
        await LeanTween.moveY(Camera.main!.gameObject, levelChunk.transform.position.y, 0.75f).MakeOnCompleteTask();

        // Uses the array taken before deletion, so the oldest chunk goes only when at least four
        // chunks existed at that point.
        if (levelChunks.Length >= 4)
        {
            rootDaddy.levelChunkManager.DeleteOldestChunk();   
        }

        // Only the other roots' objects are destroyed. The triggering root stays in the scene with
        // its targeter hidden.
        foreach (var root in roots.Where(root => root.rootControl != rootControl))
        {
            Destroy(root.gameObject);
        }

        foreach (var root in roots.Where(root => root.rootControl == rootControl))
        {
            root.rootControl.RootTargeter.Hide();
        }

        // The list is cleared only after both loops, because they read it.
        roots.Clear();

        roomTransitionRootControl = null;
        currentRoot = null;
        // The new runner takes the stored speed and starts its wiggle timer. It is not added to
        // roots here.
        var newRunner = Instantiate(runnerPrefab, runnerPosition, runnerRotation);
        var rootControlForNewRunner = newRunner.GetComponent<RootControl>();
        rootControlForNewRunner.movementSpeed = GameManager.gameDaddy.currentRunnerSpeed;
        rootControlForNewRunner.SetFirstWiggleTimer();
 
        isTransitioning = false;   
    }

    public void CheckForEndOfGame()
    {
        // While a transition runs, an empty list is expected and does not end the game.
        if (isTransitioning)
        {
            return;
        }
        if (roots.Count == 0)
        {
            GameManager.gameDaddy.EndOfGame();
        }
    }
}
