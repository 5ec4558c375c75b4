// Replacement for DOTween (DG.Tweening): DOTween.Init and Transform.DOMove, which moves a transform
// to a point over a time, frame by frame, run by one object in the scene as DOTween's own is.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static MonoBehaviour runner;

        public static void Init()
        {
            if (!runner)
            {
                runner = new GameObject("[DOTween]").AddComponent<MonoBehaviour>();
            }
        }

        public static void DOMove(this Transform target, Vector3 to, float duration)
        {
            Init();
            runner.StartCoroutine(Move(target, target.position, to, duration));
        }

        static IEnumerator Move(Transform target, Vector3 from, Vector3 to, float duration)
        {
            for (float t = 0; t < duration && target; t += Time.deltaTime)
            {
                yield return null;
                if (target)
                {
                    target.position = Vector3.Lerp(from, to, (t + Time.deltaTime) / duration);
                }
            }
        }
    }
}
