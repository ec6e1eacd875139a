/*
 * Drives a single-wheeled player body. Each frame it raycasts down to record the ground normal and
 * height, plays landing effects on first wheel contact, and times falls with no surface ahead. It
 * also sets the skid particles and ambient pitch from wheel rpm. FixedUpdate tilts the body toward
 * the stored hitNormal and applies motor torque up to an rpm cap, which a speed cube raises for a
 * while. Collision callbacks store the road impact velocity that Update then uses for the landing
 * sound.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    public float height;
    public WheelCollider wheel;
    private ParticleSystem ps;
    public RoadScript road;
    public Transform center;
    public GameObject hitParticle;
    public GameObject collectSpeedParticle;
    public GameObject collisionParticle;
    public GameObject level;
    AudioSource jumpSource;
    AudioSource ambientSource;
    public AudioClip jumpSound;
    public AudioClip hitSound;
    public AudioClip ambient;
    public AudioClip collectSpeedSound;
    public AudioClip collisionSound;
    public bool finished;
    public Vector3 hitNormal = Vector3.up;

    WheelHit lhit;
    UnityEngine.UI.Image displayFlash;
    private bool isWheelHit;
    private Vector3 relativeVelocity;
    private float lastrpm;
    private float flashTime;
    private float speedIncrease;
    private Color transparent;
    public float deadCounter;

    void Start()
    {
        deadCounter = 0;
        hitParticle.CreatePool();
        collectSpeedParticle.CreatePool();
        collisionParticle.CreatePool();
        jumpSource = gameObject.AddComponent<AudioSource>();
        jumpSource.minDistance = 30;
        ambientSource = gameObject.AddComponent<AudioSource>();
        ambientSource.loop = true;
        ambientSource.clip = ambient;
        ambientSource.dopplerLevel = 0;
        ambientSource.minDistance = 30;
        ambientSource.Play();


        center = this.transform.Find("center");
        GameObject fl = GameObject.Find("DisplayFlash");
        displayFlash = fl.GetComponent<UnityEngine.UI.Image>();
        // Puts the flash ten seconds in the past, so the Lerp factor below clamps to 1 and the
        // flash starts fully transparent.
        flashTime = Time.time - 10;
        transparent = new Color(1f, 1f, 1f, 0f);
        // If several children qualify, the last matching child wins. A child named SkidParticles
        // must exist, because the emissionRate reset below needs ps.
        foreach (Transform t in transform)
        {
            WheelCollider w = t.GetComponent<WheelCollider>();
            if (w)
            {
                wheel = w;
            }
            if (t.name == "SkidParticles")
            {
                ps = t.GetComponent <ParticleSystem>();
            }
				
		}
        ps.emissionRate = 0;
        road = null;
        lastrpm = 0;
    }
	
	public void Init()
	{
		RaycastHit info;
        if (Physics.Raycast(transform.position, -transform.up, out info))
        {
			// Leaves the body 1.1 units above the surface hit. For example, a hit at distance 3
			// moves it down by 1.9.
			transform.position = transform.position + Vector3.down * (info.distance - 1.1f);
        }
	}

    void Update()
    {

        RaycastHit hit;
        if (Physics.Raycast(transform.position, -transform.up, out hit))
        {
            hitNormal = hit.normal;
            height = hit.distance;

        }

        WheelHit whit;
        // Fades from white to transparent over one second after flashTime, which a mine hit
        // resets.
        displayFlash.color = Color.Lerp(Color.white, transparent, Time.time - flashTime);
        if (wheel.GetGroundHit(out whit))
        {
            // Runs only on the first grounded frame after being airborne, that is, on landing.
            if (!isWheelHit)
            {
                // Uses the velocity part along the contact normal, stored from the last road
                // collision. For example, v = 15 passes the threshold of 2 and gives volume 1.5,
                // clamped to 1.
                float v = Vector3.Dot(whit.normal, relativeVelocity);
                if (v > 2)
                {
                    GameObject go = hitParticle.Spawn(whit.point, Quaternion.LookRotation(whit.normal));
                    go.transform.parent = level.transform;
                    v /= 10;
                    if (v > 1)
                        v = 1;
                    jumpSource.PlayOneShot(hitSound, v);
                }
            }
            // Grounded contact with a non-road collider leaves the previous road value in place.
            if (whit.collider.gameObject.tag == "road")
            {
                RoadScript rs = whit.collider.gameObject.GetComponent<RoadScript>();
                if (rs != null)
                {
                    road = rs;
                }
            }
            lhit = whit;
            isWheelHit = true;
        }
        else
        {
            // While airborne and not rising, sweeps 20 rays from the horizontal velocity
            // direction. Each ray tilts 90/19 degrees further down until the last points straight
            // down. If any ray hits, deadCounter resets; if none hit, it grows by the frame time.
            const int rays = 20;
            Quaternion qrot = Quaternion.Euler(Vector3.right * 90 / (rays - 1));
            Vector3 dir = transform.rigidbody.velocity;
            if (dir.y <= 0)
            {
                
                dir = new Vector3(dir.x, 0, dir.z);
                Quaternion rot = Quaternion.LookRotation(dir);
                int i;
                for (i = 0; i < rays; ++i)
                {
                    if (Physics.Raycast(transform.position, rot * Vector3.forward, out hit))
                    {
                        deadCounter = 0;
                        break;
                    }
                    rot *= qrot;

                }
                if (i == rays)
                {
                    deadCounter += Time.deltaTime;
                }
            }
            isWheelHit = false;
            road = null; 
        }
        

        // Pitch scales linearly with spin, so 150 rpm gives pitch 1.
        ambientSource.pitch = Mathf.Abs(wheel.rpm) / 150;

        if (road)
        {

            // Turns the skid emitter around whenever the spin direction flips, so the spray
            // follows the direction of rotation.
            if ((lastrpm < 0) != (wheel.rpm < 0))
            {
                ps.transform.Rotate(Vector3.up * 180);
            }

            // Below 30 rpm either way there is no emission. Otherwise the rate is half the rpm, so
            // 100 rpm gives 50.
            if (wheel.rpm > 30)
            {
                ps.emissionRate = wheel.rpm / 2;
            }
            else if (wheel.rpm < -30)
            {
                ps.emissionRate = -wheel.rpm / 2;
            }
            else
            {
                ps.emissionRate = 0;
            }
            lastrpm = wheel.rpm;
        }
        else { ps.emissionRate = 0; }
    }


    void FixedUpdate()
    {
        int max = 200;
        // Builds the rotation that carries the current up vector onto hitNormal, then eases 10% of
        // the way toward it each physics step.
        Quaternion rot = Quaternion.FromToRotation(transform.up, hitNormal);

        rot *= transform.rotation;
        transform.rotation = Quaternion.Slerp(transform.rotation, rot, 0.1f);
        if (!finished)
        {
            if (speedIncrease > 0)
            {
                max = 300;
                speedIncrease -= Time.fixedDeltaTime;
            }
            // Torque shrinks as rpm nears the cap. For example, 150 rpm under a cap of 200 gives
            // 50, and at or above the cap the torque is 0.
            float add = max - wheel.rpm;
            if (add < 0)
                add = 0;
            wheel.motorTorque = add;
        }
        else
        {
            wheel.motorTorque = 0;
        }
        rot = Quaternion.LookRotation(transform.forward);
        // center slowly follows the forward direction at 3% per step. Rebuilding it with
        // LookRotation drops any roll against world up.
        center.rotation = Quaternion.Slerp(center.rotation, rot, 0.03f);
    }

    void OnTriggerEnter(Collider other)
    {

        if (other.gameObject.tag == "Finish")
        {
            finished = true;
            // Braking here, together with finished cutting motor torque in FixedUpdate, brings the
            // wheel to a stop.
            wheel.brakeTorque = 300;
        }
        else if (other.gameObject.tag == "mine")
        {
            Vector3 direction = transform.position - other.transform.position;
            // Applies an impulse of 5 at the mine's position, directed from the mine toward the
            // ball.
            rigidbody.AddForceAtPosition(direction.normalized * 5, other.transform.position, ForceMode.Impulse);
            other.SendMessage("Explode");
            flashTime = Time.time;
        }
        else if (other.gameObject.tag == "speedcube")
        {
            // Deactivates the cube so it cannot trigger again. Each pickup resets the boost to 3
            // seconds rather than adding to it.
            other.gameObject.SetActive(false);
            GameObject go = collectSpeedParticle.Spawn(transform.position);
            go.transform.parent = transform;
           
            speedIncrease = 3;
            jumpSource.PlayOneShot(collectSpeedSound, 0.5f);
        }
	}

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "road")
        {
            // Only road contacts update this value, and Update reads it on the next landing.
            relativeVelocity = collision.relativeVelocity;
            
        }
        else if(collision.gameObject.tag == "mplane")
        {
            if (collision.relativeVelocity.magnitude > 2)
            {
                GameObject go =  collisionParticle.Spawn(collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
                go.transform.parent = level.transform;
            }
            if (!jumpSource.isPlaying)
            {
                // Volume is impact speed divided by 40, so 20 gives 0.5. The sound is skipped if
                // jumpSource is already playing, because the hit, boost and collision sounds all
                // share that source.
                jumpSource.PlayOneShot(collisionSound, collision.relativeVelocity.magnitude / 40);
            }
            
        }
    }
}
