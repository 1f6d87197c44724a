/*
 * Switches a character between physics ragdoll and animation from the E and R keys. Awake records
 * every transform under the object. Going ragdoll frees the rigidbodies and stops the animator.
 * Recovering moves the root to the hips, saves each part's pose and restarts the animator, and for
 * TimeInitial seconds LateUpdate pulls the hips toward that saved position so the animation blends
 * in. The stored poses are written only by Ragdoll(false) and read only by LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class RagdolKinematicTest : MonoBehaviour
{
    public class BodyPart
    {
        /// <summary>
        /// World pose of one transform, captured when recovering from ragdoll.
        /// </summary>
        public Transform transform;
        public Vector3 storedPosition;
        public Quaternion storedRotation;
    }

    List<BodyPart> _bodyParts = new List<BodyPart>();
    private bool _isRagdoll;

    public bool IsRagdoll
    {
        get { return _isRagdoll; }
        set
        {
        }
    }

    public bool RagdollFlag = false;

    private bool _correctAnim = false;



    Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        Transform[] gameObjects = GetComponentsInChildren<Transform>();
        foreach (Transform go in gameObjects)
        {
            BodyPart bp = new BodyPart();
            bp.transform = go;
            _bodyParts.Add(bp);
        }

    }

    void Update()
    {
        if (RagdollFlag != _isRagdoll)
        {
            IsRagdoll = RagdollFlag;
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            Ragdoll(true);
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            Ragdoll(false);
        }
    }


    //кинематика
    public void Ragdoll(bool value)
    {
        _isRagdoll = value;

        Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody >();
        foreach (Rigidbody rb in rigidbodies)
        {
            // Kinematic bodies follow the animation; non-kinematic ones are driven by physics.
            rb.isKinematic = !value ;
        }

        if (_isRagdoll )
        {
            _animator.SetBool("Ragdolled", true);
            _animator.enabled  = false;
            _animator.SetBool("run", false);
            _animator.SetFloat("BackFrontDirection", 0);
        }
        else
        {
            Vector3 hPos = _animator.GetBoneTransform(HumanBodyBones.Hips).position;
            Vector3 offset =  transform.position + hPos;
            offset.y = 0;
            transform.position = _animator.GetBoneTransform(HumanBodyBones.Hips).position;

            foreach (BodyPart bodyPart in _bodyParts)
            {
                bodyPart.storedRotation = bodyPart.transform.rotation;
              bodyPart.storedPosition = bodyPart.transform.position;
            }
            _animator.enabled  = true;
            // Passes the y component of the hips' forward vector, set once here; LateUpdate resets
            // it to 0 every frame after.
            _animator.SetFloat("BackFrontDirection", _animator.GetBoneTransform(HumanBodyBones.Hips).forward.y);
            _animator.SetBool("run", true);
           _animator.SetBool("Ragdolled", false);




            _correctAnim = true;

            Invoke("BackToRun", TimeInitial);
            _time = TimeInitial;

        }
    }

    public void BackToRun()
    {
        _animator.SetBool("run", true);
        _correctAnim = false;
    }

    private float _time = 0;

    private float TimeInitial = 1f;
    void LateUpdate()
    {

        _animator.SetFloat("BackFrontDirection", 0);
        // LateUpdate runs after animation, so the writes here override the animator's pose for
        // this frame.
        if (_correctAnim)
        {
            _time -= Time.deltaTime;
            if (_time < 0 )
            {
                _correctAnim = false;
                return;
            }
            // kLerp falls from 1 to 0 over TimeInitial: with 1 s, 0.25 s after recovery it is
            // 0.75, pulling the hips three quarters of the way to the stored position.
            float kLerp = _time/TimeInitial;
            foreach (BodyPart bodyPart in _bodyParts)
            {
                // Only the hips bone is blended, and never the root itself.
                if (bodyPart.transform != transform && bodyPart.transform == _animator.GetBoneTransform(HumanBodyBones.Hips))
                {
                    bodyPart.transform.position = Vector3.Lerp(bodyPart.transform.position, bodyPart.storedPosition, kLerp);
                }
            }
        }
    }

}
