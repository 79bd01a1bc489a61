/*
 * Drives the player's zombie: it moves relative to the camera from the ZombieHorizontal and
 * ZombieVertical axes, and a coroutine checks every quarter second for a guard, scientist or ghost
 * hunter within attackRange and in line of sight. An attack sets attackingGuard and the Attack
 * trigger. The animation's hit frame, relayed by ZombieAnimator, calls AttackHitFrame, which grabs
 * the target and schedules KillGuard 0.55 s later to damage it and release the zombie. While
 * attacking, Update pulls the zombie toward the target instead of reading input. Losing all HP
 * leads to Die, which loses the level. A timed invincibility pickup blocks both damage and attacks
 * and swaps the model's textures.
 */
using UnityEngine;
using System.Collections;

public class ZombieMovement : MonoBehaviour
{
    // Inspector variables 
    public Animator anim;
    public float speed = 5f;
    public float attackRange = 2f;
    public int maxHP = 3;

    // Variables refreshed on start 
    private Guard[] guards;
    /// <summary>
    /// The scan sets a scientist only when no guard is targeted, and a ghost hunter only when
    /// neither is; Update, AttackHitFrame and KillGuard test the targets in that same order.
    /// </summary>
    [HideInInspector] public Guard targetedGuard;
    private Scientist[] scientists;
    [HideInInspector] public Scientist targetedScientist;
    private GhostHunter[] ghostHunters;
    [HideInInspector] public GhostHunter targetedGhostHunter;

    // Logic variables 
    bool attackingGuard = false;
    /// <summary>
    /// Set to maxHP in Start; LoseHP subtracts without clamping, so it can go below zero until Die
    /// sets it to 0.
    /// </summary>
    int hp;

    // Dynamic variables 
    public Transform deathPrefab;
    public Transform bloodPool;
    public AudioClip deathSound;
    public AudioClip deathZombieMoan;
    public AudioClip postAttackZombieMoan;
    public AudioClip seeTargetZombieMoan;
    public Transform bodyParts;
    public AudioClip[] footstepSounds;
    [HideInInspector] public Vector3 respawnPosition = Vector3.zero;

    //Texture pickups
    [HideInInspector] public bool invincible = false;
    public Texture2D invincibleClothing;
    public Texture2D invincibleBody;
    /// <summary>
    /// Holds the original textures captured in Start so that ShowVincibleTextures can restore them
    /// after invincibility.
    /// </summary>
    private Texture vincibleClothing;
    private Texture vincibleBody;
    public Renderer bodyRenderer;
    public Renderer clothingRenderer;
    public Renderer hairRenderer;
        
    void Start()
    {
        hp = maxHP;

        // The target arrays must be filled before the scan coroutine below starts iterating them.
        FindAllGuards();
        FindAllScientists();
        FindAllGhostHunters();
        StartCoroutine(CheckIfGuardInRange());

        // Store reference texture
        vincibleBody = bodyRenderer.material.mainTexture;
        vincibleClothing = clothingRenderer.material.mainTexture;

    }

    void Update()
    {
        // Movement ( from perspective of camera ) 
        Transform cameraTransform = Camera.main.transform;

        // Want to move towards where camera is looking: 
        Vector3 fwd = cameraTransform.TransformDirection(Vector3.forward);
        // Flattening before normalizing keeps the speed the same however steeply the camera looks
        // down.
        fwd.y = 0;
        fwd = fwd.normalized;
        // This is fwd turned 90 degrees clockwise seen from above: fwd (0,0,1) gives right
        // (1,0,0).
        Vector3 right = new Vector3(fwd.z, 0, -fwd.x);

        // Recuperate horizontal and vertical inputs 
        float horizontalSpeed = Input.GetAxis("ZombieHorizontal") * Time.deltaTime * speed;
        float verticalSpeed = Input.GetAxis("ZombieVertical") * Time.deltaTime * speed;

        // Final translation 
        Vector3 movementDelta = horizontalSpeed * right + verticalSpeed * fwd;

        // Move zombie 
        if (!attackingGuard && !anim.GetCurrentAnimatorStateInfo(0).IsName("Drink")) {
            
            // The factor 10 maps the per-frame step to the animator parameter, so a step of 0.1
            // units gives 1.
            anim.SetFloat("MovementSpeed", movementDelta.magnitude*10);

            // Apply translation 
            rigidbody.MovePosition(transform.position + movementDelta);

            // Rotate
            if (movementDelta != Vector3.zero) {
                // Turns gradually toward the move direction; the zero check is needed because a
                // zero vector has no direction to look along.
                rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(movementDelta), Time.deltaTime * 15));
            }

        } else if (targetedGuard) {
            // While attacking or drinking, the zombie closes a fraction of the remaining gap to
            // its target each frame (about 8% at 60 fps) and faces it on the horizontal plane.
            // With no target set it does not move.
            Vector3 targetPos = Vector3.Lerp(transform.position, targetedGuard.transform.position, Time.deltaTime * 5);
            rigidbody.MovePosition(targetPos);
            transform.LookAt(new Vector3(targetedGuard.transform.position.x, transform.position.y, targetedGuard.transform.position.z));
        } else if (targetedScientist) {
            Vector3 targetPos = Vector3.Lerp(transform.position, targetedScientist.transform.position, Time.deltaTime * 5);
            rigidbody.MovePosition(targetPos);
            transform.LookAt(new Vector3(targetedScientist.transform.position.x, transform.position.y, targetedScientist.transform.position.z));
        } else if (targetedGhostHunter) {
            Vector3 targetPos = Vector3.Lerp(transform.position, targetedGhostHunter.transform.position, Time.deltaTime * 5);
            rigidbody.MovePosition(targetPos);
            transform.LookAt(new Vector3(targetedGhostHunter.transform.position.x, transform.position.y, targetedGhostHunter.transform.position.z));
        }
    }

    void FindAllGuards()
    {
        // Find and store a reference to every guard that currently exists 
        guards = FindObjectsOfType<Guard>();
    }

    void FindAllScientists() {
        // Find and store a reference to every scientist that currently exists 
        scientists = FindObjectsOfType<Scientist>();
    }

    void FindAllGhostHunters() {
        // Find and store a reference to every ghost hunter that currently exists 
        ghostHunters = FindObjectsOfType<GhostHunter>();
    }

    /// <summary>
    /// Runs every 0.25 s for the zombie's lifetime, skipping the search while an attack is in
    /// progress or while invincible.
    /// </summary>
    IEnumerator CheckIfGuardInRange()
    {
        // Constantly check if a guard is in range
        while (true) {
            if (!attackingGuard && !invincible)
            {
                
                
                // Check to see if guard in range 
                foreach(Guard g in guards)
                {
                    // The cheap distance test runs first. The line cast then goes from half a unit
                    // above each body, and the first collider hit must carry a Guard component, so
                    // an obstacle in between prevents the attack.
                    if (g != null && Vector3.Distance(transform.position, g.transform.position) < attackRange) // If yes, attack!
                    {
                        RaycastHit hit;
                        if (Physics.Linecast(transform.position + Vector3.up/2, g.transform.position + Vector3.up/2, out hit)){
                            if (hit.transform.GetComponent<Guard>()){
                                targetedGuard = g;
                                AttackGuard();
                                // break leaves only the guard loop; the two loops below still run,
                                // but their targetedGuard == null test keeps them from picking a
                                // second target.
                                break;
                            }
                        }
                    }
                }

                foreach (Scientist g in scientists) {
                    if (g != null && targetedGuard == null && Vector3.Distance(transform.position, g.transform.position) < attackRange) // If yes, attack!
                    {
                        RaycastHit hit;
                        if (Physics.Linecast(transform.position + Vector3.up / 2, g.transform.position + Vector3.up/2, out hit)) {
                            if (hit.transform.GetComponent<Scientist>()) {
                                targetedScientist = g;
                                AttackGuard();
                                break;
                            }
                        }
                    }
                }

                foreach (GhostHunter g in ghostHunters) {
                    // Ghost hunters come last and are taken only when neither a guard nor a
                    // scientist is targeted.
                    if (g != null && targetedGuard == null && targetedScientist == null && Vector3.Distance(transform.position, g.transform.position) < attackRange) // If yes, attack!
                    {
                        RaycastHit hit;
                        if (Physics.Linecast(transform.position + Vector3.up / 2, g.transform.position + Vector3.up / 2, out hit)) {
                            if (hit.transform.GetComponent<GhostHunter>()) {
                                targetedGhostHunter = g;
                                AttackGuard();
                                break;
                            }
                        }
                    }
                }
            }

            yield return new WaitForSeconds(0.25f);
        }
    }
    
    /// <summary>
    /// Used for all three target types. The attackingGuard test keeps a repeated call from
    /// restarting the animation, and only guards get a grab sound. Setting attackingGuard stops
    /// input movement and the scan until KillGuard clears it.
    /// </summary>
    void AttackGuard()
    {
        if (!attackingGuard)
        {
            // Do guard audio  
            if (targetedGuard){
                targetedGuard.PlayGrabSound();
            }

            if (seeTargetZombieMoan){
                audio.PlayOneShot(seeTargetZombieMoan);
            }

            attackingGuard = true;
            anim.SetTrigger("Attack");
        }
    }
    
    /// <summary>
    /// Called from the attack animation's hit frame through ZombieAnimator. It grabs whichever
    /// target is set and schedules KillGuard 0.55 s later.
    /// </summary>
    public void AttackHitFrame()
    {
        if (targetedGuard)
        {
            targetedGuard.GetGrabbed();
            // Invoke kill guard call after X seconds 
            Invoke("KillGuard", 0.55f);
        } else if (targetedScientist) {
            targetedScientist.GetGrabbed();
            Invoke("KillGuard", 0.55f);
        } else if (targetedGhostHunter) {
            targetedGhostHunter.GetGrabbed();
            Invoke("KillGuard", 0.55f);
        }
    }

    public void PostAttackSound(){
        if (postAttackZombieMoan){
            audio.PlayOneShot(postAttackZombieMoan);
        }
    }
    
    /// <summary>
    /// Deals 100 HP to the target, then clears attackingGuard and the target so that input movement
    /// and scanning resume.
    /// </summary>
    void KillGuard()
    {
        if (targetedGuard)
        {
            targetedGuard.LoseHP(100);
            attackingGuard = false;
            targetedGuard = null;
        } else if (targetedScientist) {
            targetedScientist.LoseHP(100);
            attackingGuard = false;
            targetedScientist = null;
        } else if (targetedGhostHunter) {
            targetedGhostHunter.LoseHP(100);
            attackingGuard = false;
            targetedGhostHunter = null;
        }
    }
    
    /// <summary>
    /// Goes through LoseHP, so invincibility also protects against a death field.
    /// </summary>
    public void KillByDeathField(){
        LoseHP(100);
    }

    /// <summary>
    /// Invincibility blocks the subtraction, but the hp &lt;= 0 test still runs, and Die repeats
    /// the invincibility check. For example, with maxHP 3, three calls of LoseHP(1) give 2, 1, 0,
    /// and the third call dies.
    /// </summary>
    public void LoseHP(int amount)
    {
        if (!invincible) {
            hp -= amount;
            
        }
        
        if (hp <= 0)
        {
            Die();
        }
    }

    public int GetHP()
    {
        return hp;
    }
    
    /// <summary>
    /// Spawns body parts, a splatter that is removed after 2 s, and a blood pool rotated 90 degrees
    /// about x so it lies flat just above the ground, then destroys the zombie.
    /// </summary>
    public void Die()
    {
        if (!invincible){
            hp = 0;

            GameController.instance.LoseLevel();

            // Independent audio listener on zombie does this
            if (deathZombieMoan){
                // FindObjectOfType returns null when the scene has no GhostMovement, so this line
                // needs one to be present.
                FindObjectOfType<GhostMovement>().audio.PlayOneShot(deathZombieMoan);
            }

            Instantiate(bodyParts, transform.position, Quaternion.identity);
            Transform splatter = Instantiate(deathPrefab, transform.position + Vector3.up/2, Quaternion.identity) as Transform;
            Destroy(splatter.gameObject, 2);
            Instantiate(bloodPool, transform.position + new Vector3(0,0.05f,0), Quaternion.Euler(new Vector3(90,0,0)));

            if (deathSound){
                audio.PlayOneShot(deathSound);
            }

            Destroy(gameObject);
        }
    }

    public void DoFootstepSound(){
        // An integer Random.Range excludes its upper bound, so every index is valid;
        // footstepSounds must not be empty.
        int rand = UnityEngine.Random.Range(0, footstepSounds.Length);
        audio.PlayOneShot(footstepSounds[rand]);
    }

    public void DoWinAnimation() {
        Vector3 lookTarget = new Vector3(Camera.main.transform.position.x, transform.position.y, Camera.main.transform.position.z);
        anim.SetTrigger("win");
    }
    
    /// <summary>
    /// Starts three timed effects together: the Drink animation, which halts input movement in
    /// Update; SetVincible after iTime seconds; and the blink over the last two seconds. With iTime
    /// 10, the invincible textures show steadily for 8 s, then blink for 2 s, and then
    /// invincibility ends.
    /// </summary>
    public void SetInvincible(float iTime)
    {
        // Animate
        anim.SetTrigger("Drink");
        //Change to invincible
        invincible = true;
        Invoke("SetVincible", iTime);
        // Apply Invincible Texture
        ShowInvincibleTextures();
        // Invoke blink
        StartCoroutine(BlinkInvincible(iTime));
    }

    void SetVincible()
    {
        invincible = false;
        ShowVincibleTextures();
    }
    
    IEnumerator BlinkInvincible(float iTime)
    {
        // Wait
        yield return new WaitForSeconds(iTime-2);

        // Animate
        float bTime = 0;
        // lastTexture flips between -1 and 1. The first flip gives 1, so blinking starts on the
        // invincible look and alternates every 0.2 s until about 2 s have passed.
        int lastTexture = -1;
        while (bTime < 2)
        {
            bTime += 0.2f;
            lastTexture = -lastTexture;
            if (lastTexture == 1) {
                ShowInvincibleTextures();
            } else {
                ShowVincibleTextures();
            }
            yield return new WaitForSeconds(0.2f);
        }

        // End invincibility
        yield return null;
        // Restores the normal textures one frame later, in case the last toggle left the
        // invincible ones showing.
        ShowVincibleTextures();
    }

    void ShowInvincibleTextures(){
        // The hair uses the body texture in both states.
        hairRenderer.material.mainTexture = invincibleBody;
        bodyRenderer.material.mainTexture = invincibleBody;
        clothingRenderer.material.mainTexture = invincibleClothing;
    }

    void ShowVincibleTextures()
    {
        hairRenderer.material.mainTexture = vincibleBody;
        bodyRenderer.material.mainTexture = vincibleBody;
        clothingRenderer.material.mainTexture = vincibleClothing;
    }
}
