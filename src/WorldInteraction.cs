/*
 * Turns what lies under the mouse into highlights and clicks on Interactable objects, and shows
 * dialog text posted through UIEventController. Each frame, a ray from the main camera through the
 * cursor, 2.5 units long, picks the hit object. highlighted_object and interacting track the
 * object whose highlight is on, so the highlight is turned off when the ray moves elsewhere or
 * hits nothing. WriteDialog reveals the panel and hides it five seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WorldInteraction : MonoBehaviour
{

    public GameObject dialogPanel;
    public Text dialogText;
    private Animator DialogAnimator;
    private bool interacting;
    private GameObject highlighted_object;
    private RaycastHit hit_info;

    // Use this for initialization
    void Start()
    {
        UIEventController.OnWriteToDialogPanel += WriteDialog;
        DialogAnimator = dialogPanel.GetComponent<Animator>();
    }

    void OnDestroy()
    {
        // The event is static, so unsubscribing stops it from calling into a destroyed component.
        UIEventController.OnWriteToDialogPanel -= WriteDialog;
    }

    // Update is called once per frame
    private void Update()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hit_info, 2.5f))
        {

            Debug.DrawLine(ray.origin, hit_info.point);

            GameObject object_hit = hit_info.collider.gameObject;
            if (interacting && object_hit != highlighted_object)
            {
                interacting = false;
                if (highlighted_object != null)
                {
                    highlighted_object.GetComponent<Interactable>().PlayAnimation(false);

                }

                highlighted_object = null;
            }

            // The tag alone selects targets, so tagged objects need an Interactable component.
            if (object_hit.tag == "Interactable")
            {
                InteractWithInteractable(object_hit);
            }
        }
        else
        {
            if (interacting)
            {
                EndInteractionWithInteractable();
            }
        }
    }

    private void InteractWithInteractable(GameObject interacted_object)
    {
        interacting = true;
        highlighted_object = interacted_object;
        highlighted_object.GetComponent<Interactable>().PlayAnimation(true);

        // Clicks over UI elements are ignored, so pressing an inventory panel does not also
        // activate the object behind it.
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            interacted_object.GetComponent<Interactable>().Interact();
        }
    }

    private void EndInteractionWithInteractable()
    {
        interacting = false;

        if (highlighted_object != null)
        {
            highlighted_object.GetComponent<Interactable>().PlayAnimation(false);
        }

        highlighted_object = null;
    }

    private void WriteDialog(string text)
    {
        dialogText.text = text;
        DialogAnimator.SetBool("RevealSelf", true);
        Invoke("HideDialog", 5.0f);
    }

    private void HideDialog()
    {
        DialogAnimator.SetBool("RevealSelf", false);
    }
}
