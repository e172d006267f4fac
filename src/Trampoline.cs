/*
 * Bounces the ball when it enters this trigger and animates the trampoline surface. OnTriggerEnter
 * replaces the ball's velocity along the trigger's local up with force, keeps its sideways motion,
 * and then plays a sound and a short DOTween up-and-down sequence. Start removes this object's
 * mesh components so the trigger volume itself is not drawn.
 */
using UnityEngine;
using DG.Tweening;

public class Trampoline : MonoBehaviour
{
  public GameObject trampoline;
  public float force = 10f;
  private float trampolineInitialY;
  private Sequence animationSeq;

  private bool firstTime = true;

  private void Start()
  {
    Destroy(this.gameObject.GetComponent<MeshFilter>());
    Destroy(this.gameObject.GetComponent<MeshRenderer>());

    // This is a world Y, but DoAnimation overwrites it with the local Y on the first bounce, and
    // that local value is what the tween uses.
    trampolineInitialY = trampoline.transform.position.y;

  }

  public void SetForce(float newForce)
  {
    this.force = newForce;
  }

  private void OnTriggerEnter(Collider other)
  {
    if (other.gameObject == BallBehaviour.GetInstance().gameObject)
    {
      Rigidbody characterRig = BallBehaviour.GetInstance().rigidbody;
      Vector3 directionVector = Vector3.up;
      directionVector = transform.TransformDirection(directionVector).normalized;

      // Example: for an unrotated trigger, a ball velocity of (3,-8,0) and force 10, zeroing the
      // local y gives (3,0,0), and the result is (3,10,0).
      Vector3 v = transform.InverseTransformDirection(characterRig.velocity);
      v.y = 0;
      v = transform.TransformDirection(v);

      characterRig.velocity = v + directionVector * this.force;
      PlaySound();
      DoAnimation();
    }
  }

  private void DoAnimation()
  {
    if (firstTime)
    {
      trampolineInitialY = trampoline.transform.localPosition.y;
      firstTime = false;
    }

    if (animationSeq != null)
    {
      // Killing the running sequence stops two tweens from fighting over the same transform when
      // bounces come quickly.
      animationSeq.Kill();
      animationSeq = null;
    }

    animationSeq = DOTween.Sequence();
    animationSeq.SetAutoKill(true);
    // The surface rises 0.4 units over 0.08 s and returns over 0.08 s. Absolute targets mean a
    // restarted bounce still settles at the rest height.
    animationSeq.Append(trampoline.transform.DOLocalMoveY(trampolineInitialY + 0.4f, 0.08f).SetEase(Ease.Linear).SetRelative(false));
    animationSeq.Append(trampoline.transform.DOLocalMoveY(trampolineInitialY, 0.08f).SetEase(Ease.Linear).SetRelative(false));
    animationSeq.Play();

  }

  private void PlaySound()
  {
    // Reuses the existing audio source or adds one, and makes it fully 3D with a 360-degree
    // spread.
    AudioSource tsource = GetComponent<AudioSource>();
    if (tsource == null)
    {
      tsource = gameObject.AddComponent<AudioSource>();
    }
    tsource.spatialBlend = 1f;
    tsource.spread = 360f;
    Audio.PlaySoundTrampoline(tsource);
  }
}
