/*
 * Sets the width of two sprite meters to a given fraction and, for the health meter only, picks
 * one of three colours by threshold. Each update runs inside a chain started on this component.
 */
using UnityEngine;

public class CharacterValueMeterController : MonoBehaviour
{
    public SpriteRenderer healthMeter;
    public SpriteRenderer manaMeter;

    public void ChangeHealthMeter(float percentage)
    {
        this.StartChain()
            .Call(() =>
            {
                // Vector2 is a struct returned by value, so the width is edited on a copy and
                // written back; assigning healthMeter.size.x directly would not compile.
                Vector2 meterSize = healthMeter.size;
                meterSize.x = percentage;
                healthMeter.size = meterSize;

                Color meterColor = ExtraFunctions.CompileColor("#CC0033");
                // There are three bands: 0.8 and above, 0.3 up to below 0.8, and anything lower
                // keeps the first colour. For example, 0.5 fails the first test, passes the second
                // and gets the middle colour.
                if (percentage >= 0.8F)
                {
                    meterColor = ExtraFunctions.CompileColor("#009966");

                }
                else if (percentage >= 0.3F)
                {
                    meterColor = ExtraFunctions.CompileColor("#CCCC33");
                }
                healthMeter.color = meterColor;
            });
    }

    public void ChangeManaMeter(float percentage)
    {
        this.StartChain()
            .Call(() =>
            {
                Vector2 meterSize = manaMeter.size;
                meterSize.x = percentage;
                manaMeter.size = meterSize;
            });
    }
}
