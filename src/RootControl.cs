/*
 * Drives one growing root segment. Each physics step, an ACTIVE root creeps against its up axis
 * and now and then turns by a random wiggle, and its LineRenderer traces the recorded bend points.
 * Clicking splits the root: it turns DORMANT, its drawn path becomes an EdgeCollider2D, and new
 * runner roots spawn at its tip angled to either side and are linked as children. Right-clicking a
 * hovered root, collisions or leaving through an exit trigger kill roots through RootKilled, which
 * hands the root to RootManager and asks for an end-of-game check. Cut walks the children tree
 * recursively, so a whole branch dies at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class RootControl : MonoBehaviour
{
	/// <summary>
	/// Units moved per FixedUpdate step, not per second, since UpdateMovement does not scale it by
	/// time; children copy it on split.
	/// </summary>
	public double movementSpeed = .005f;
	public float timeBetweenSplits = 1;
	public float minTimeBetweenWiggle = .25f;
	public float timeBeforeFirstWiggle = 1f;
	/// <summary>
	/// A negative value means no start delay; SetFirstWiggleTimer sets it to timeBeforeFirstWiggle
	/// so the wiggle countdown waits that long first.
	/// </summary>
	float timeTillWiggleStarts = -1;

	public double minWiggleDegrees = 3;
	public double maxWiggleDegrees = 10;

	public float ThickeningRate = .003f;

	public List<RootControl> children = new List<RootControl>();
	/// <summary>
	/// World-space vertices of the drawn line; the last entry is the live tip and earlier entries
	/// are bend points frozen at each wiggle.
	/// </summary>
	List<Vector3> renderPoints = new List<Vector3>();

	public GameObject prefab;

	/// <summary>
	/// Split creates this many children; child 0 turns one way and every other child the opposite
	/// way.
	/// </summary>
	int childrenToSpawn = 2;

	public float splitTimeout = .5f; //0.5

	/// <summary>
	/// Seconds after Start before canCollideWithRoots turns on, which changes how
	/// OnCollisionEnter2D and the Player triggers treat hits.
	/// </summary>
	public float rootCollideTimeout = 1.5f;

	private float timeTillNextWiggle;
	private bool wigglin = false;
	/// <summary>
	/// Split sets firstWiggle and left on each child so that the child's first turn continues the
	/// direction of its split angle.
	/// </summary>
	private bool firstWiggle = false;
	private bool left;

	public bool AllowHoverHighlight;

	public RootState rootState;
	public RootControl parent;

	bool canSplit;
	float timeTillNextSplit;

	public LineRenderer lineRenderer;
	SpriteRenderer spriteRenderer;

	public bool canCollideWithRoots;

	public RootTargeter RootTargeter;

	public EdgeCollider2D edgeCollider;
	public BoxCollider2D boxCollider;

	public RootSelector rootSelector;
	public bool mouseHover;

	[SerializeField] private FMODUnity.EventReference cutSound;
	[SerializeField] private FMODUnity.EventReference splitSound;

	public void Start()
    {
		rootState = RootState.ACTIVE;
		lineRenderer = GetComponent<LineRenderer>();
		edgeCollider = GetComponent<EdgeCollider2D>();
		boxCollider = GetComponent<BoxCollider2D>();
		// Two copies of the start point: the first stays as the line's anchor and the second
		// becomes the moving tip that UpdateMovement overwrites every step.
		renderPoints.Add(gameObject.transform.position);
		renderPoints.Add(gameObject.transform.position);
		
		// Invoke looks the method up by its string name, so renaming setCanCollideWithRoots would
		// stop this call from finding it.
		Invoke("setCanCollideWithRoots", rootCollideTimeout);
		timeTillNextWiggle = minTimeBetweenWiggle;
		canSplit = false;
		// A new root must grow for timeBetweenSplits while ACTIVE before Split will succeed.
		timeTillNextSplit = timeBetweenSplits;
		wigglin = false;
		rootSelector = GetComponent<RootSelector>();
	}

	private void setCanSplit()
    {
		canSplit = true;
    }

	private void setCanCollideWithRoots()
    {
		canCollideWithRoots = true;
    }

	private void OnMouseDown()
    {
		Split();
    }

	private void OnMouseEnter()
	{
		rootSelector.SetRootColors(true);

		if (rootState == RootState.ACTIVE)
        {
			RootTargeter.overrideHighlight = true;
			rootSelector.overrideHighlight = true;
        }

		mouseHover = true;
	}

	private void OnMouseExit()
	{
		rootSelector.SetRootColors(false);
		rootSelector.overrideHighlight = false;
		RootTargeter.overrideHighlight = false;
		mouseHover = false;
	}

	/// <summary>
	/// Runs from FixedUpdate, so Time.deltaTime here is the fixed timestep; it does nothing once
	/// the root is DORMANT or DED, which freezes its line.
	/// </summary>
	public void UpdateControl()
	{
		if (rootState != RootState.ACTIVE) { return; }

		if (!canSplit)
		{
			timeTillNextSplit -= Time.deltaTime;
			// When the countdown runs out, splitting and hover highlight are enabled, and the
			// timer is reset for the next time canSplit is cleared.
			if (timeTillNextSplit <= 0)
			{
				canSplit = true;
				AllowHoverHighlight = true;
				timeTillNextSplit = timeBetweenSplits;
			}
		}

		UpdateMovement();
		UpdateLineRenderer();
	}

	void Update()
    {
		// Width grows every frame whatever the state, so dormant and dead roots keep thickening.
		UpdateWidth();

		// Right-clicking a hovered root cuts it together with its whole subtree.
		if (mouseHover && Input.GetMouseButtonDown(1))
		{
			Cut(Camera.main.ScreenToWorldPoint(Input.mousePosition));
		}
	}

    private void FixedUpdate()
    {
		UpdateControl();
    }

	void UpdateMovement()
	{
		//access the trasform of the root
		//update the x and y value of root based on speed and angle
		Vector3 angles = gameObject.transform.up;
		Vector3 rootPos = gameObject.transform.position;
		// Moves against transform.up; for example, with up = (0,1,0) and speed .005 the root drops
		// .005 units in y each fixed step, and z is pinned to 0.
		Vector3 newPos = new Vector3((float)(rootPos.x - angles.x * movementSpeed), (float)(rootPos.y - angles.y * movementSpeed), 0f);

		gameObject.transform.position = newPos;
		// A wiggle lands one step after wigglin is set: the countdown branch only raises the flag,
		// and this branch applies the turn.
		if (wigglin)
		{
			// Uniform in [min, max); with the defaults 3 and 10, a NextDouble of 0.5 gives 3 + 0.5
			// × 7 = 6.5 degrees.
			double wiggleDegrees = (GameManager.gameDaddy.rand.NextDouble() * (maxWiggleDegrees - minWiggleDegrees)) + minWiggleDegrees;
			double wiggleSign = 1;

			// The first wiggle of a split's child turns positive unless left is set; later ones pick
			// a side at random.
			if (firstWiggle) {
				firstWiggle = false;
				if (left) {
					wiggleSign *= -1;
				}
			} else if (GameManager.gameDaddy.rand.NextDouble() < .5)
            {
				wiggleSign *= -1;
			}

			gameObject.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z + (float)(wiggleDegrees * wiggleSign));
			// Appending here freezes the current position as a bend vertex, and the new last entry
			// becomes the tip that keeps moving.
			renderPoints.Add(gameObject.transform.position);
			timeTillNextWiggle = minTimeBetweenWiggle;
			wigglin = false;
		}
		else if (timeTillWiggleStarts > 0) {
				timeTillWiggleStarts -= Time.deltaTime;
		} 
		else
		{
			if (timeTillNextWiggle <= 0)
			{
				wigglin = true;
			}
			else
			{
				timeTillNextWiggle -= Time.deltaTime;
			}
		}
			
		// Keeps the tip vertex on the root's current position.
		renderPoints[renderPoints.Count - 1] = gameObject.transform.position;
	}

	public void SetFirstWiggleTimer() {
		timeTillWiggleStarts = timeBeforeFirstWiggle;
	}
	void UpdateLineRenderer()
	{
		lineRenderer.positionCount = renderPoints.Count;
		lineRenderer.SetPositions(renderPoints.ToArray());
	}

	void UpdateWidth()
	{
		lineRenderer.startWidth += Time.deltaTime * ThickeningRate;
		lineRenderer.endWidth += Time.deltaTime * ThickeningRate;
	}

	/// <summary>
	/// Returns null unless the root is ACTIVE and its split timer has elapsed; otherwise it freezes
	/// this root and returns the newly spawned children.
	/// </summary>
	public RootControl[] Split()
	{
		if (rootState != RootState.ACTIVE)
		{
			return null;
		}
		if (!canSplit)
		{
			return null;
		}

		FMODUnity.RuntimeManager.CreateInstance(splitSound).start();

		rootSelector.SetRootColors(mouseHover);
		RootTargeter.overrideHighlight = true;
		rootSelector.overrideHighlight = true;
		canSplit = false;
		// Once DORMANT, UpdateControl stops moving this root, and it leaves RootManager's list and
		// is parented to the oldest level chunk, colliding along its path instead of through the
		// box collider.
		rootState = RootState.DORMANT;
		RootTargeter.Hide();
		RootManager.rootDaddy.RemoveFromRoots(this);
		SetEdgeCollider(lineRenderer);
		transform.parent = RootManager.rootDaddy.levelChunkManager.GetOldestChunkTransform();
		boxCollider.enabled = false;
		edgeCollider.enabled = true;

		RootControl[] newRoots = new RootControl[childrenToSpawn];
		// Each child's turn is a random share of the spawn range; for example, if childSpawnRange
		// were 60, valueToShare is 30, and a NextDouble of 0.1 gives 3 degrees, raised to
		// childMinDegree if that is larger.
		double valueToShare = GameManager.gameDaddy.childSpawnRange / childrenToSpawn;

		for (int i = 0; i < childrenToSpawn; i++)
		{
			double rotationAmt = valueToShare * GameManager.gameDaddy.rand.NextDouble();
			if (rotationAmt < GameManager.gameDaddy.childMinDegree) {
				rotationAmt = GameManager.gameDaddy.childMinDegree;
			}

			Vector3 rot;

			// Child 0 takes the negative amount and every other child the positive one, so the
			// children fan out to both sides.
			if (i == 0)
			{
				rot = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, (float)(transform.eulerAngles.z + (rotationAmt * -1)));
			}
			else
			{
				rot = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, (float)(transform.eulerAngles.z + (rotationAmt)));
			}

			// The eulerAngles assignment on the next line sets the child's actual orientation from
			// rot.
			GameObject newRoot = Instantiate(RootManager.rootDaddy.runnerPrefab, transform.position, new Quaternion(rot.x, rot.y, rot.z, 0));
			newRoot.transform.eulerAngles = rot;

			RootControl newRootControl = newRoot.GetComponent<RootControl>();

			if (i == 0)
			{
				newRootControl.left = true;
			}

			newRootControl.parent = this;
			// The child's first wiggle keeps turning the way its split angle went: negative for
			// child 0 through left, positive otherwise.
			newRootControl.firstWiggle = true;
			newRootControl.movementSpeed = movementSpeed;
			children.Add(newRootControl);
			newRoots[i] = newRootControl;
		}
		return newRoots;
	}

	/// <summary>
	/// Kills this root first, then every descendant found by GetChildren.
	/// </summary>
	public void Cut(Vector3 cutPos)
    {
		// play blood squirt sound
		FMODUnity.RuntimeManager.CreateInstance(cutSound).start();
		
		// kill all roots in the tree
		RootKilled();
		List<RootControl> allRoots = GetChildren(this);
		foreach(RootControl root in allRoots)
        {
			root.RootKilled();
        }
    }

	public void RootKilled()
    {
		rootState = RootState.DED;
		RootTargeter.Hide();
		RootManager.rootDaddy.RemoveFromRoots(this);
		SetEdgeCollider(lineRenderer);
		transform.parent = RootManager.rootDaddy.levelChunkManager.GetOldestChunkTransform();
		boxCollider.enabled = false;
		edgeCollider.enabled = true;
		rootSelector.SetRootColors(mouseHover);
		RootManager.rootDaddy.CheckForEndOfGame();
	}

	/// <summary>
	/// Recursive pre-order walk: for A with children B (which has child D) and C, it returns [B, D,
	/// C], and the root passed in is not included.
	/// </summary>
	public static List<RootControl> GetChildren(RootControl parent)
    {
		List<RootControl> newChildrenList = new List<RootControl>();
		foreach(RootControl child in parent.children)
        {
			newChildrenList.Add(child);
			newChildrenList.AddRange(GetChildren(child));
        }
		return newChildrenList;
    }

	/// <summary>
	/// EdgeCollider2D points are local to the collider, so each world-space line point is converted
	/// through this transform first.
	/// </summary>
	public void SetEdgeCollider(LineRenderer lineRenderer)
	{
		List<Vector2> edges = new List<Vector2>();

		for (int point = 0; point < lineRenderer.positionCount; point++)
		{
			Vector3 lineRendererPoint = lineRenderer.GetPosition(point);
			Vector3 lrPointRelative = transform.InverseTransformPoint(lineRendererPoint);
			edges.Add(new Vector2(lrPointRelative.x, lrPointRelative.y));
		}

		edgeCollider.SetPoints(edges);
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		// Leaving an exit trigger kills the root and asks RootManager to carry it into the next
		// room.
		if(col.tag == "exitTrigger")
        {
			Debug.Log("collided with edge collider: " + gameObject.name);
			RootKilled();
			RootManager.rootDaddy.RoomTransition(this);
		}
        else if (col.tag == "Player" && canCollideWithRoots)
		{
			Debug.Log("collided with edge collider: " + gameObject.name);
			RootKilled();
		}
	}

	private void OnTriggerEnter2D(Collider2D col)
    {
		if (col.tag == "exitTrigger")
        {
			// Entering an exit trigger flags the transition, blocks splitting with a 100-second
			// wait, and deactivates the trigger object.
			RootManager.rootDaddy.isTransitioning = true;
			canSplit = false;
			timeTillNextSplit = 100;
			col.gameObject.SetActive(false);
		}
		else if (col.tag == "Player" && canCollideWithRoots)
		{
			Debug.Log("collided with edge collider: " + gameObject.name);
			RootKilled();
		}
	}

	private void OnCollisionEnter2D(Collision2D col)
    {
		// After rootCollideTimeout any collision kills the root; before that, only contacts with
		// non-Player colliders do.
		if (canCollideWithRoots)
		{
			Debug.Log("collided");
			RootKilled();
		}
		else if (col.collider.tag != "Player")
        {
			RootKilled();
        }

	}

}
