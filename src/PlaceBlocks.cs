/*
 * Maps this object's z rotation onto a ring of quads and keeps five blocks, centred on indexPack,
 * on the five quads around the current quad. FixedUpdate snaps the rotation, derives the quad
 * index, moves indexPack one step per quad change and copies quad positions and angles onto the
 * blocks. ReturnPack exposes indexPack.
 */
using UnityEngine;

public class PlaceBlocks : MonoBehaviour
{

    [SerializeField]
    private GameObject[] blocks;

    [SerializeField]
    private GameObject[] quads;

    private float rot;

    private int indexQuad;
    private int oldQuad;
    private int indexPack = 2;

    private void FixedUpdate()
    {
        GetRotation();
        oldQuad = indexQuad;
        // Fifteen 24° steps make a full turn, so quads is expected to hold 15 entries. Example:
        // rot 48 gives 15 - 2 = 13, and rot 0 gives 15, which wraps to 0.
        indexQuad = quads.Length - (int)((rot / 24f) % 15f);
        indexQuad = indexQuad == quads.Length ? 0 : indexQuad;

        if (oldQuad != indexQuad)
        {
            // Moving between quads 14 and 0 is a wrap-around and counts as one step, not fourteen.
            if (indexQuad == 14 && oldQuad == 0)
            {
                indexPack--;
            }
            else if (indexQuad == 0 && oldQuad == 14)
            {
                indexPack++;
            }
            else
            {
                indexPack = oldQuad < indexQuad ? indexPack + 1 : indexPack - 1;
            }
            indexPack = indexPack < 0 ? blocks.Length - 1 : indexPack >= blocks.Length ? 0 : indexPack;
        }

        int iP, iQ;
        for (int j = -2; j < 3; j++)
        {
            // Both indices wrap around. With 20 blocks and indexPack 1, j = -2 gives block 19.
            iP = indexPack + j < 0 ? blocks.Length + (indexPack + j ) : indexPack + j >= blocks.Length ? (indexPack + j) % blocks.Length : indexPack + j;
            iQ = indexQuad + j < 0 ? quads.Length + (indexQuad + j) : indexQuad + j >= quads.Length ? (indexQuad + j) % quads.Length : indexQuad + j;
            blocks[iP].transform.position = quads[iQ].transform.position;
            blocks[iP].transform.eulerAngles = quads[iQ].transform.eulerAngles;

        }
    }

    private void GetRotation()
    {
        rot = this.gameObject.transform.eulerAngles.z;
        // Snaps to the nearest multiple of 24: z 35 gives 24, z 37 gives 48 and z 350 gives 0.
        float remainder = rot % 24f;
        if (remainder < 12f)
        {
            rot = rot - remainder;

        }
        else
        {
            rot = (rot - remainder + 24f) % 360;
        }


    }

    public void VerifyPosition()
    {
        GetRotation();
    }

    public int ReturnPack()
    {
        return indexPack;
    }

}
