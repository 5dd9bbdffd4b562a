using UnityEngine;

/// <summary>
/// Buttons for the active pet: shown while a pet is out, with saddle or unsaddle by riding state.
/// </summary>
public class PanelInteractionTame : MonoBehaviour
{
    public GameObject[] petButtons = new GameObject[0];
    public GameObject btnSaddle;
    public GameObject btnUnSaddle;

    private void OnEnable()
    {
        Events.instance.AddListener<EventTameNewPet>(TameNewPetListener);
        UpdateButtons();
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<EventTameNewPet>(TameNewPetListener);
    }

    private void TameNewPetListener(EventTameNewPet arg)
    {
        UpdateButtons();
    }

    /// <summary>
    /// The pet is gone: the rider gets off and the buttons hide.
    /// </summary>
    public void PetDie()
    {
        if (MyPlayer.instance.pet.isRiding)
            BtnUnSaddleClick();
        UpdateButtons();
    }

    public void BtnSaddleClick()
    {
        if (!MyPlayer.instance.pet.IsInit)
            return;

        MyPlayer.instance.pet.isRiding = true;
        UserControlPerson.instance.m_Character.SetRiding(true);
        UpdateButtons();
    }

    public void BtnUnSaddleClick()
    {
        MyPlayer.instance.pet.isRiding = false;
        UserControlPerson.instance.m_Character.SetRiding(false);
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        PlayerPet pet = MyPlayer.instance.pet;
        foreach (GameObject o in petButtons)
            o.SetActive(pet.IsInit);
        if (btnSaddle != null)
            btnSaddle.SetActive(pet.IsInit && !pet.isRiding);
        if (btnUnSaddle != null)
            btnUnSaddle.SetActive(pet.IsInit && pet.isRiding);
    }
}
