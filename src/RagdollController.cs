/*
 * Handles a citizen being knocked over: a hard enough collision swaps the animated model for a
 * separate ragdoll model, awards score when the hitter is the player, plays impact sounds and
 * destroys the citizen after HideRagDollTime seconds. Ragdoll(true) does the swap, while
 * Ragdoll(false) only resets the flag, which is all Awake uses it for. MainCameraViewOptimization
 * reads IsRagdoll to keep the animator off.
 */
using UnityEngine;

public class RagdollController : MonoBehaviour
{
    public GameController GameController;

    private bool _isRagdoll;

    private bool _correctAnim = false;

    Animator _animator;

    public bool IsDebug;

    public AudioClip[] SmashClips;
    public AudioClip[] CrackClips;

    public GameObject RagdollModel;
    public GameObject AnimatedModel;

    public float HideRagDollTime = 5;

    public bool IsRagdoll
    {
        get { return _isRagdoll; }
    }

    void Awake()
    {
        _animator = GetComponent<Animator>();
        Ragdoll(false);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.E))
        {
            Ragdoll(true);
        }
    }

    public void Ragdoll(bool value)
    {
        _isRagdoll = value;

        if (_isRagdoll)
        {

            Collider[] colliders = GetComponents<Collider>();

            foreach (Collider collider in colliders)
            {
                if (!collider.isTrigger)
                {
                    collider.enabled = !_isRagdoll;
                }
            }
            if (rigidbody != null)
            {
                rigidbody.isKinematic = true;
            }

            _animator.SetBool("Ragdolled", true);
            _animator.enabled = false;
            _animator.SetBool("run", false);
            _animator.SetFloat("BackFrontDirection", 0);

            // The ragdoll model spawns at the animated model's pose and under the same parent,
            // then the animated model is hidden.
            GameObject realModel = Instantiate(RagdollModel, AnimatedModel.transform.position, AnimatedModel.transform.rotation) as GameObject;
            Utils.CopyTransforms(AnimatedModel.transform, realModel);

            realModel.transform.parent = AnimatedModel.transform.parent;

            realModel.SetActive(true);
            AnimatedModel.SetActive(false);


            MainCameraViewOptimization mainCameraViewOptimization = GetComponent<MainCameraViewOptimization>();
            if (mainCameraViewOptimization != null)
            {
                // Disabled so it stops toggling objects and the animator from now on.
                mainCameraViewOptimization.enabled = false;
            }

            // Destroys this object after HideRagDollTime seconds, 5 by default.
            Invoke("RemoveDoll", HideRagDollTime);
        }
   }

    public void RemoveDoll()   
    {
        Destroy(gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Citizen") || collision.gameObject.CompareTag("Sensor"))
        {
            return;
        }

        // Hits from the citizen's own child objects and hits while already ragdolled are ignored.
        if (!_isRagdoll && !collision.gameObject.transform.IsChildOf(transform))
        {
            // Closing speed is the relative velocity projected on the first contact normal.
            float relSpeed = Vector3.Dot(collision.relativeVelocity, collision.contacts[0].normal);
            Log("relative speed = " + relSpeed) ;
            Log("forward dot = " + Vector3.Dot(transform.forward, collision.relativeVelocity.normalized));
            // When the relative velocity points along this citizen's forward (dot above 0.2) the
            // speed is multiplied by 7, so a 2 unit/s bump becomes 14 and passes the threshold of
            // 9.
            if (Vector3.Dot(transform.forward, collision.relativeVelocity.normalized) > 0.2f)
            {
                relSpeed *= 7;
            }

            if (Mathf.Abs(relSpeed) < 9f)
            {
                return;
            }
            Log("Humanoid collision by " + collision.gameObject);

            Ragdoll(true);

            Transform otherTransform = collision.transform.ParentWithRigid();

            if (GameController != null && otherTransform != null && otherTransform.CompareTag("Player"))
            {
                GameController.AddScore(100);
            }


            SoundManager.PlaySoundAtPosition(SmashClips.GetRandomElement(), collision.gameObject.transform.position, SoundManager.SoundType.GameSound, 1f);
            SoundManager.PlaySoundAtPosition(CrackClips.GetRandomElement(), collision.gameObject.transform.position, SoundManager.SoundType.GameSound, 1f);

        }

    }



    private void Log(string message)
    {
        if (IsDebug)
        {
            Debug.Log(GetInstanceID() +  ": RagdollController: " + message);
        }
    }
}
