/*
 * Plays a paired dust burst. Each child of Munji_Lefts, together with the child of Munji_Rights at
 * the same index, grows, slides outward and down, and fades out, with one sound played per pair.
 */
using UnityEngine;

public class Munji_Maker : MonoBehaviour
{
    Transform Munji_Left;
    Transform Munji_Right;

    public AudioSource _BombSound;

    void OnEnable()
    {
        // Children are found by name each time the object is enabled, before Munji_Control can use
        // them.
        Munji_Left = transform.FindChild("Munji_Lefts");
        Munji_Right = transform.FindChild("Munji_Rights");
    }

    public void Munji_Control()
    {
        // Munji_Rights must have at least as many children as Munji_Lefts, because both are read
        // at index i.
        for (int i = 0; i < Munji_Left.childCount; i++)
        {
            // PlayOneShot lets the sounds overlap, so one sound plays per pair.
            _BombSound.PlayOneShot(_BombSound.clip);

            Munji_Left.GetChild(i).gameObject.SetActive(true);
            Munji_Right.GetChild(i).gameObject.SetActive(true);

            LeanTween.scale(Munji_Left.GetChild(i).gameObject , new Vector3(4 , 4 , 4) , 0.2f);
            LeanTween.scale(Munji_Right.GetChild(i).gameObject , new Vector3(4 , 4 , 4) , 0.2f);

            // Left pieces move 8 units left and right pieces 8 units right, each also 4 units down
            // over one second, while the fade runs from 0.5 s to 1 s.
            LeanTween.move(Munji_Left.GetChild(i).gameObject , new Vector3(Munji_Left.GetChild(i).position.x - 8 , Munji_Left.GetChild(i).position.y - 4 , 0) , 1);
            LeanTween.move(Munji_Right.GetChild(i).gameObject , new Vector3(Munji_Right.GetChild(i).position.x + 8 , Munji_Right.GetChild(i).position.y - 4 , 0) , 1);

            LeanTween.alpha(Munji_Left.GetChild(i).gameObject , 0 , 0.5f).setDelay(0.5f);
            LeanTween.alpha(Munji_Right.GetChild(i).gameObject , 0 , 0.5f).setDelay(0.5f);
        }
    }
}
