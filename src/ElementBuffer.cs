/*
 * Holds a single element on this object and shows it as an icon, deciding what happens when
 * another element is applied: an empty slot is simply filled, a pair that reacts slides two icons
 * together and asks reactionCallback for the resulting element, and a pair that does not react
 * fades the old icon out and replaces the element. The canImpose flag blocks new impositions while
 * one of these coroutines runs, and elementLastTimer clears the held element 5 seconds after its
 * last refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Services;
using SeldaDex.Utils;

public class ElementBuffer : MonoBehaviour {

    /// <summary>
    /// The reaction and replace paths change only element, so enhance and source keep the values
    /// from the last time an empty slot was filled.
    /// </summary>
    private ElementInfo currentElement;

    /// <summary>
    /// Cleared when UpdateElementImpose starts and set again at the end of each branch, so calls
    /// that arrive mid-animation are dropped, not queued.
    /// </summary>
    private bool canImpose = true;

    /// <summary>
    /// During a reaction the origin icon starts on the left and the incoming icon on the right;
    /// both slide to the middle.
    /// </summary>
    private Vector3 leftPosition = new Vector3(-0.2f, 0f, 0f);
    private Vector3 middlePosition = Vector3.zero;
    private Vector3 rightPosition = new Vector3(0.2f, 0f, 0f);

    private SpriteRenderer originElement;
    private SpriteRenderer imposeElement;

    private SpriteAtlasService atlasService;

    private CommonTimer elementReactTimer;
    /// <summary>
    /// Restarted on every accepted imposition; the same element is accepted again only after its
    /// 0.4 s have run.
    /// </summary>
    private CommonTimer elementUnionTimer;
    private CommonTimer elementLastTimer;

    private WaitForSeconds fixReactionDelay;

    public event GetReaction reactionCallback;
    
    private void Awake()
    {
        currentElement = new ElementInfo(0, 0, 0);
        originElement = ExtraFunctions.FindComponent<SpriteRenderer>(gameObject, "Origin");
        imposeElement = ExtraFunctions.FindComponent<SpriteRenderer>(gameObject, "Impose");
        elementLastTimer = new CommonTimer(5f);
        elementReactTimer = new CommonTimer(0.2f);
        elementUnionTimer = new CommonTimer(0.4f);
        fixReactionDelay = new WaitForSeconds(0.2f);
    }

    // Start is called before the first frame update
    private void Start()
    {
        originElement.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        imposeElement.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        originElement.gameObject.SetActive(false);
        imposeElement.gameObject.SetActive(false);
        atlasService = GameSystem.Instance.atlasService;
    }

    // Update is called once per frame
    private void Update()
    {
        elementLastTimer.UpdateTimer(Time.deltaTime); 
        elementReactTimer.UpdateTimer(Time.deltaTime);
        elementUnionTimer.UpdateTimer(Time.deltaTime);
        // Expiry acts only while an element is held, so the origin icon is hidden once, not every
        // frame.
        if (elementLastTimer.Done && currentElement.element != ElementConfig.ELEMENT_NONE) {
            currentElement.element = ElementConfig.ELEMENT_NONE;
            originElement.gameObject.SetActive(false);
        }
    }

    public void ImposeElement(int element, int enhance, int source) {
        if (!canImpose) return;
        if (element == ElementConfig.ELEMENT_NONE) return;
        // A repeat of the held element passes only once the union timer is done; a different
        // element goes straight through.
        if (currentElement.element == element) {
            if (elementUnionTimer.Done) {
                StartCoroutine(UpdateElementImpose(element, enhance, source));
            }
        }
        else {
            StartCoroutine(UpdateElementImpose(element, enhance, source));
        }
    }

    IEnumerator UpdateElementImpose(int element, int enhance, int source) {
        canImpose = false;
        //can't impose anymore
        elementUnionTimer.ResetTimer();

        // With an element already held, the pair either reacts or the new element replaces the old
        // one.
        if (currentElement.element != ElementConfig.ELEMENT_NONE) {
            
            if (CheckReaction(currentElement.element, element)) {
            // if reaction, enhance
                //reaction, incoming element at the right of the source 
                imposeElement.gameObject.SetActive(true);
                ChangeImposeElement(element);
                originElement.transform.localPosition = leftPosition;
                imposeElement.transform.localPosition = rightPosition;

                // Yielding the nested enumerator makes this coroutine wait until the reaction
                // animation and callback have finished.
                yield return UpdateElementReaction(element, enhance, source);
            }
            // if not, replace
            else {
                //no reaction, incoming element replace the source
                yield return UpdateElementReplace(element);
            }
        }
        else {
            // Empty slot: the element with its enhance and source is stored and shown centred, and
            // its 5 s lifetime starts.
            currentElement.element = element;
            currentElement.enhance = enhance;
            currentElement.source = source;
            originElement.gameObject.SetActive(true);
            originElement.transform.localPosition = middlePosition;
            ChangeOriginElement(currentElement.element);
            elementLastTimer.ResetTimer();

            // Waits one frame before impositions are accepted again.
            yield return null;
            canImpose = true;
        }
    }

    IEnumerator UpdateElementReaction(int element, int enhance, int source) {
        float reactionTimer = 0f;
        // The reaction id is taken from the held and incoming elements before the animation
        // changes anything.
        int reaction = GameSystem.Instance.persistData.GetElementReaction(currentElement.element, element);

        // At rate 5 per second the slide takes about 0.2 s; the last step can push the value past
        // 1, which Lerp clamps.
        while (reactionTimer < 1f) {
            reactionTimer += Time.deltaTime * 5f;
            originElement.transform.localPosition = Vector3.Lerp(leftPosition, middlePosition, reactionTimer);
            imposeElement.transform.localPosition = Vector3.Lerp(rightPosition, middlePosition, reactionTimer);
            yield return null;
        }

        imposeElement.gameObject.SetActive(false);
        // The subscriber receives the reaction id with the incoming enhance and source and returns
        // the element that remains.
        currentElement.element = reactionCallback(reaction, enhance, source);

        // A result of ELEMENT_NONE empties the slot; finishing elementLastTimer marks the hold as
        // already expired.
        if (currentElement.element == ElementConfig.ELEMENT_NONE) {
            originElement.gameObject.SetActive(false);
            elementLastTimer.FinishTimer();
        }
        else {
            ChangeOriginElement(currentElement.element);
            elementLastTimer.ResetTimer();
        }

        // Keeps canImpose false for another 0.2 s; this WaitForSeconds instance is created once in
        // Awake and reused.
        yield return fixReactionDelay; //fix for player hit concurrency
        canImpose = true;
    }

    IEnumerator UpdateElementReplace(int element) {
        float replaceTimer = 0f;
        originElement.transform.localPosition = middlePosition;

        while (replaceTimer < 1f) {
            // At rate 8 each fade takes about 0.125 s, so a replace runs about 0.25 s: the old
            // icon fades to clear, element and sprite are swapped, then it fades back to white.
            replaceTimer += Time.deltaTime * 8f;
            originElement.color = Color.Lerp(Color.white, Color.clear, replaceTimer);
            yield return null;
        }

        currentElement.element = element;
        ChangeOriginElement(currentElement.element);

        replaceTimer = 0f;

        while (replaceTimer < 1f) {
            replaceTimer += Time.deltaTime * 8f;
            originElement.color = Color.Lerp(Color.clear, Color.white, replaceTimer);
            yield return null;
        }
        
        elementLastTimer.ResetTimer();
        canImpose = true;
    }
    

    private bool CheckReaction(int source, int impose) {
        return GameSystem.Instance.persistData.CheckElementReaction(source, impose);
    }

    private void ChangeOriginElement(int element) {
        string bundleName = "CommonIcon";
        // E.g. element 3 gives the sprite name ElementIcon_3 in the CommonIcon bundle.
        string spriteName = string.Format("{0}{1}", "ElementIcon_", element);
        originElement.sprite = atlasService.GetSprite(bundleName, spriteName);
    }

    private void ChangeImposeElement(int element) {
        string bundleName = "CommonIcon";
        string spriteName = string.Format("{0}{1}", "ElementIcon_", element); 
        imposeElement.sprite = atlasService.GetSprite(bundleName, spriteName);
    }

    /// <summary>
    /// Held as a struct field, so writes such as currentElement.element change the field in place.
    /// </summary>
    private struct ElementInfo {
        public int element;
        public int enhance;
        public int source;

        public ElementInfo(int ele, int enh, int src) {
            element = ele;
            enhance = enh;
            source = src;
        }
    }

    /// <summary>
    /// Arguments are the reaction id, enhance and source; the return value becomes the held
    /// element, and ELEMENT_NONE empties the slot.
    /// </summary>
    public delegate int GetReaction(int element, int enhance, int source);

}
