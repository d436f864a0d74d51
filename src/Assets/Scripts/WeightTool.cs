/*
 * Builds a tent-shaped weight: one straight line rising from 0 at minX to 100 at diff, and another
 * falling back to 0 at maxX, with the span mirrored around diff so both sides are equally wide.
 * The constructor solves both lines and logs check values, and CalculatWeight picks a line by the
 * side of the peak the value falls on.
 */
using UnityEngine;

public class AffineType
{
    private float minX;
    private float middleX;
    private float maxX;

    private float coefAInfMiddle;
    private float coefBInfMiddle;

    private float coefASupMiddle;
    private float coefBSupMiddle;

    public AffineType(float middlediff, float mindiff, float diff, float maxdiff)
    {
        // At or below middlediff the right bound is kept and the left mirrored: with middlediff 5,
        // mindiff 0, diff 3 and maxdiff 10 this gives minX -4 and maxX 10. Otherwise minX is
        // mindiff and maxX is 2*diff - mindiff.
        if (diff <= middlediff)
        {
            minX = diff - (maxdiff - diff);
            maxX = maxdiff;
        }
        else
        {
            minX = mindiff;
            maxX = diff + (diff - mindiff);
        }

        middleX = diff;

        float a0 = 0;
        float b0 = 100;

        float x = minX;
        float fX = middleX;

        coefBInfMiddle = (minX * b0 - a0 * middleX) / (minX - middleX);
        coefAInfMiddle = (a0 - b0) / (minX - middleX);

        float AffX = coefAInfMiddle * minX + coefBInfMiddle; // 0
        float AffFX = coefAInfMiddle * middleX + coefBInfMiddle; // 100
        float middlePoint = (middleX - minX) / 2 + minX;
        float AffMiddle = (coefAInfMiddle) * middlePoint + coefBInfMiddle; // 50

        Logger.DebugLogGeneration(PhaseGeneration.Random, "Inf" + " Cacule f(" + minX + ") = 0  : " + AffX + " Cacule f(" + middleX + ") = 100 : " + AffFX + " Cacule f(" + middlePoint + ") = 50 : " + AffMiddle);

        a0 = 100;
        b0 = 0;

        x = middleX;
        fX = maxX;

        coefBSupMiddle = (a0 * fX - x * b0) / (fX - x);
        coefASupMiddle = (b0 - a0) / (fX - x);

        AffX = coefASupMiddle * middleX + coefBSupMiddle;//100
        AffFX = coefASupMiddle * maxX + coefBSupMiddle;//0
        middlePoint = (maxX - middleX) / 2 + middleX;
        AffMiddle = (coefASupMiddle) * middlePoint + coefBSupMiddle;//50

        Logger.DebugLogGeneration(PhaseGeneration.Random, "Sup" + " Cacule f(" + middleX + ") = 100  : " + AffX + " Cacule f(" + maxX + ") = 0 : " + AffFX + " Cacule f(" + middlePoint + ") = 50 : " + AffMiddle);
    }

    public float CalculatWeight(float value)
    {
        float result = 0;

        // A value equal to the peak uses the left line and gives 100. In the example, 6.5 gives
        // 100*(10-6.5)/7 = 50. Values beyond minX or maxX are not clamped and come out negative.
        if (middleX >= value)
        {
            result = coefAInfMiddle * value + coefBInfMiddle;
        }
        else
        {
            result = coefASupMiddle * value + coefBSupMiddle;
        }

        return result;
    }
}
