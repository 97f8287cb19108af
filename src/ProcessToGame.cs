/*
 * Drives the preload screen. On Start it logs an analytics event, records the first instance and
 * starts a sequence that waits one second, initializes main, waits another second and enables it.
 * It also schedules a repeating invoke every 0.6 seconds, by a name taken from the string
 * resources. LoadingAnimCoroutine advances a percentage and a cycling dot suffix in the text
 * label, and DestroyImages removes the preload objects.
 */
using UnityEngine;
using UnityEngine.UI;
using App.Localization;
using System.Collections;
using Firebase.Analytics;

public class ProcessToGame : MonoBehaviour
{
    public Main main;
    [Header("Preload scene object")]
    public GameObject text;
    public GameObject bgImg;
    public GameObject charImg;
    public GameObject titleImg;
    public static ProcessToGame instance;
    private int progress;
    private int dotCount;
    private string dots = StringResources.GetString2();
    private string prefix = StringResources.GetString5();

    private void Start()
    {
        FirebaseAnalytics.LogEvent(StringResources.GetString0());
        if (instance == null)
        {
            instance = this;
        }
        StartCoroutine(StartSequence());
        InvokeRepeating(StringResources.GetString1(), 0.6f, 0.6f);
        if (Screen.orientation == Main.direction)
        {
            // When the orientation matches Main.direction, the background's left offset is moved
            // in by the safe area's left edge, converted into the RectTransform's local space.
            bgImg.GetComponent<RectTransform>().offsetMin = bgImg.GetComponent<RectTransform>().InverseTransformVector(new Vector2(Screen.safeArea.xMin, 0f));
        }
    }

    private void LoadingAnimCoroutine()
    {
        // The displayed progress runs 10, 20, ... 90, then becomes 100 on the tenth call and stays
        // there. The dots grow to three copies of the base string and then reset to one.
        if (progress < 90)
        {
            progress += 10;
            if (dotCount < 2)
            {
                dots += StringResources.GetString2();
                dotCount++;
            }
            else
            {
                dots = StringResources.GetString2();
                dotCount = 0;
            }
        }
        else
        {
            progress = 100;
            dots = StringResources.GetString3();
        }
        // Any exception while updating the label is ignored, for example once the text object has
        // been destroyed, so the repeating call keeps running.
        try
        {
            text.GetComponent<Text>().text = prefix + dots + progress + StringResources.GetString4();
        }
        catch
        {
        }
    }

    private IEnumerator StartSequence()
    {
        yield return new WaitForSeconds(1f);
        // Initialize runs one second in, and main is enabled only a second later, so it starts
        // running after initialization.
        main.Initialize();
        yield return new WaitForSeconds(1f);
        main.enabled = true;
        FirebaseAnalytics.LogEvent(StringResources.GetLoadedEventName());
    }

    public void DestroyImages()
    {
        Destroy(text);
        Destroy(bgImg);
        Destroy(charImg);
        Destroy(titleImg);
    }
}
