/*
 * Turns touches on a background image into a direction for the player's PlayerController. Pointer
 * down runs the drag handler and sets the controller's movement or attack flag. Drag writes the
 * clamped, rounded vector to the matching controller input, and pointer up recentres the knob and
 * clears the flag. isRightJoystick picks attack over movement.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
	public bool isRightJoystick;

	private Image bgImage;
	private Image joystickImg;
	private Vector3 inputVector;

	private PlayerController	pController;

	private void Start()
	{
		bgImage = GetComponent<Image>();
		joystickImg = transform.GetChild(0).GetComponent<Image>();
		// Needs an object tagged Player with a PlayerController in the scene when Start runs.
		pController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		Vector2 pos;

		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(bgImage.rectTransform, eventData.position, eventData.pressEventCamera, out pos))
		{
			pos.x = (pos.x / bgImage.rectTransform.sizeDelta.x);
			pos.y = (pos.y / bgImage.rectTransform.sizeDelta.y);

			// Scales the touch to a fraction of the background size, then maps it. For example, x
			// of 0.5 becomes 0.5 * 2 - 0.25 = 0.75.
			inputVector = new Vector3(pos.x * 2 - 0.25f, 0, pos.y * 2 - 0.25f);
			// Limits the length to 1, so a drag outside the background still gives full
			// deflection.
			inputVector = (inputVector.magnitude > 1.0f) ? inputVector.normalized : inputVector;

			joystickImg.rectTransform.anchoredPosition = new Vector3(inputVector.x * (bgImage.rectTransform.sizeDelta.x / 2.5f), 0);

			if (!isRightJoystick) {
				// Rounding after the clamp keeps each component between -1 and 1. For example,
				// 0.75 becomes 1 and 0.4 becomes 0.
				pController.InputMobileVectorMove = new Vector2 (Mathf.RoundToInt (inputVector.x), Mathf.RoundToInt(inputVector.y));
			} else {
				pController.InputMobileVectorAttack = new Vector2 (Mathf.RoundToInt (inputVector.x), Mathf.RoundToInt(inputVector.y));
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Running the drag logic first means a tap without movement still sends a direction.
		OnDrag(eventData);

			if (!isRightJoystick) {
				pController.isMobileInput = true;
			} else {
				pController.isAttackMobile = true;
			}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		inputVector = Vector3.zero;

		joystickImg.rectTransform.anchoredPosition = Vector3.zero;

			if (!isRightJoystick) {
				pController.isMobileInput = false;
			} else {
				pController.isAttackMobile = false;
			}
	}
}
