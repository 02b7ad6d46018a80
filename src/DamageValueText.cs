/*
 * Floating damage number run as a coroutine. It writes the damage into the TextMesh, slides the
 * object one unit up when dir is 1 or down otherwise, then destroys it. The caller must start it
 * with StartCoroutine.
 */
using System.Collections;
using UnityEngine;

public class DamageValueText : MonoBehaviour
{
    public IEnumerator CreateDamageValueText(float damage, Vector3 startPos, int dir)
    {
        GetComponent<TextMesh>().text = damage.ToString();
        GetComponent<MeshRenderer>().sortingLayerName = "ObstaclesDebug_NIE_USUWAC_I_ZAWSZE_NA_KONCU";

        transform.position = startPos;

        Vector3 startPosition = startPos;
        float y = startPos.y;
        float yOffset = (dir == 1) ? 1 : -1;
        startPos.y = y + yOffset;
        Vector3 finalPosition = startPos;
        Vector3 distToMove = finalPosition - startPosition;
        float speed = 1;
        // The distance is always 1 and the speed 1, so the move lasts about one second measured in
        // Time.deltaTime.
        float moveDuration = distToMove.magnitude / speed;

        for (float tm = 0; tm < moveDuration;
             tm += Time.deltaTime)
        {
            float ratio = tm / moveDuration;
            transform.position = startPosition + ratio * distToMove;
            yield return new WaitForEndOfFrame();
        }

        Utils.SafeDestroy(gameObject);

        yield return null;
    }
}
