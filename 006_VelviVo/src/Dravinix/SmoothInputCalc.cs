/*
 * Turns drag deltas into changes of x and y with inertia. While touched, each raw delta is applied
 * directly and a running average of recent deltas is kept. After release, that average keeps
 * moving x and y while it decays toward zero. Each call is one input sample, and the fields carry
 * state between calls.
 */
namespace Dravinix
{
    using UnityEngine;

    public class SmoothInputCalc
    {
        int cacheDeltaCnt = 10;
        int resetCacheAfterSequenceCnt = 5;

        Vector2 cacheSmoothDelta = Vector2.zero;
        Vector2 lastInputDelta = Vector2.zero;
        int cacheDeltaIndex = 0;
        int sameDeltaSequence = 0;

        public void SmoothInput(bool touched, float deltaX, float deltaY, ref float x, ref float y)
        {
            if (touched)
            {
                // A delta within 0.0001 of the previous one counts as a repeat. Five repeats in a
                // row reset the average to that delta, so steady motion replaces older history.
                if (Mathf.Abs(lastInputDelta.x - deltaX) < 0.0001f && Mathf.Abs(lastInputDelta.y - deltaY) < 0.0001f){
                    sameDeltaSequence += 1;
                }
                else
                {
                    sameDeltaSequence = 0;
                }

                lastInputDelta.x = deltaX;
                lastInputDelta.y = deltaY;

                if (sameDeltaSequence >= resetCacheAfterSequenceCnt){
                    cacheDeltaIndex = 0;
                    cacheSmoothDelta.x = lastInputDelta.x;
                    cacheSmoothDelta.y = lastInputDelta.y;
                }
                else
                {
                    if (cacheDeltaIndex < cacheDeltaCnt)
                    {
                        // For the first 10 samples this is a plain cumulative mean: deltas 2 then
                        // 4 give 2, then (2*1+4)/2 = 3.
                        cacheSmoothDelta.x = (cacheSmoothDelta.x * cacheDeltaIndex + lastInputDelta.x) / (cacheDeltaIndex+1);
                        cacheSmoothDelta.y = (cacheSmoothDelta.y * cacheDeltaIndex + lastInputDelta.y) / (cacheDeltaIndex+1);
                    }
                    else
                    {
                        // After 10 samples each new delta has weight 1/10: an average of 3 and a
                        // delta of 13 give (27+13)/10 = 4.
                        cacheSmoothDelta.x = (cacheSmoothDelta.x * (cacheDeltaCnt-1) + lastInputDelta.x) / cacheDeltaCnt;
                        cacheSmoothDelta.y = (cacheSmoothDelta.y * (cacheDeltaCnt-1) + lastInputDelta.y) / cacheDeltaCnt;
                    }
                    cacheDeltaIndex += 1;
                }

                x += lastInputDelta.x;
                y -= lastInputDelta.y;
            }
            else
            {
                cacheDeltaIndex = 0;

                // Each released frame scales a component by 0.9 and adds it, so 1.0 adds 0.9, then
                // 0.81, and so on, stopping once the magnitude is 0.01 or less.
                if (Mathf.Abs(cacheSmoothDelta.x) > 0.01f)
                {
                    cacheSmoothDelta.x = Mathf.Lerp(cacheSmoothDelta.x, 0f, 0.1f);
                    x += cacheSmoothDelta.x;
                }

                if (Mathf.Abs(cacheSmoothDelta.y) > 0.01f)
                {
                    cacheSmoothDelta.y = Mathf.Lerp(cacheSmoothDelta.y, 0f, 0.1f);
                    y -= cacheSmoothDelta.y;
                }
            }
        }
    }
}
