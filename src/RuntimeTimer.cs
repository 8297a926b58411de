/*
 * Counts seconds from each enable while timing is on and writes them as mm:ss. Disabling stops the
 * count and sets it back to zero.
 */
using TMPro;
using UnityEngine;

public class RuntimeTimer : MonoBehaviour
{
    
    public TextMeshProUGUI text;
    public float time;
    protected bool timing;

    public void StartTimer()
    {
        time = 0f;
        timing = true;
    }

    public void StopTimer()
    {
        timing = false;
        time = 0;
    }

    private void OnEnable()
    {
        StartTimer();
    }

    private void OnDisable()
    {
        StopTimer();
    }

    void Update()
    {
        if(timing)
        {
            time += Time.deltaTime;
            // Example: 75.4 s shows 01:15. Hours are not shown, so 3700 s shows 01:40.
            text.text = System.TimeSpan.FromSeconds(time).ToString(@"mm\:ss");
        }
    }
}
