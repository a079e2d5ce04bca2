/*
 * Slides a chip graphic from its starting anchored position to a winner's anchored position, then
 * hides it and returns it home after a delay. Start records the home position and hides the
 * object; MoveTowardsWinner sets the target and turns on the movement that Update carries out each
 * frame.
 */
using UnityEngine;

public class ChipsAnimation : MonoBehaviour
{
    Vector2 startPosition;

    Vector2 targetPosition;

    RectTransform rect;

    Transform targetWinner;

    bool isAnimate;

    void Start()
    {
        rect = GetComponent<RectTransform>();

        startPosition = rect.anchoredPosition;

        gameObject.SetActive(false);


    }

    public void MoveTowardsWinner(Transform winner)
    {
        targetWinner = winner;

        targetPosition = winner.GetComponent<RectTransform>().anchoredPosition;

        isAnimate = true;
    }

    void Update()
    {
        if (isAnimate)
        {
            // If the winner object is destroyed while the chip is moving, the chip snaps home and
            // hides at once.
            if (targetWinner == null)
            {
                rect.anchoredPosition = startPosition;
                gameObject.SetActive(false);
                isAnimate = false;
                Invoke("AnimationComplete", 1.1f);
                return;
            }

            {
                // Speed scales with screen width, and the division is integer: on a
                // 1080-pixel-wide screen Screen.width / 10 is 108, so the chip moves 108 units per
                // second.
                rect.anchoredPosition = Vector2.MoveTowards(rect.anchoredPosition, targetPosition, Time.deltaTime * (Screen.width / 10));

                if (Mathf.Approximately(Vector2.Distance(rect.anchoredPosition, targetPosition), 0))
                {
                    Invoke("AnimationComplete", 1.1f);
                    isAnimate = false;
                }
            }
        }
    }

    void AnimationComplete()
    {
        rect.anchoredPosition = startPosition;

        gameObject.SetActive(false);
    }
}
