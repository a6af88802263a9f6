using DG.Tweening;
using UnityEngine;

/// <summary>
/// Effect that plays its particles while it flies from one transform to another.
/// </summary>
public class ParticleSystemMove : MonoBehaviour
{
    public void Play(Transform InFrom, Transform InTo)
    {
        transform.position = InFrom.position;
        GetComponent<ParticleSystem>().Play();
        transform.DOMove(InTo.position, 1f);
    }
}
