/*
 * Builds and moves the scene object for the pet data in MyPlayer.instance.pet. A new-pet event
 * rebuilds the object, and an HP event removes it once the pet data is no longer initialized.
 * Update moves it each frame and writes its place back into the pet data, so both stay in step.
 */
using UnityEngine;

/// <summary>
/// The scene object of the active pet: made when a pet is called or loaded, removed when it dies
/// or is sent away. It follows the player, or carries the player while ridden.
/// </summary>
public class TameManager : MonoBehaviour
{
    private const string PREFAB_PATH = "prefab/Dinos/";
    private const float FOLLOW_SPEED = 6f;

    public GameObject Pet;

    private void OnEnable()
    {
        Events.instance.AddListener<EventTameNewPet>(TameNewPetListener);
        Events.instance.AddListener<EventTamePetUpdateHP>(TamePetUpdateHPListener);
    }

    private void OnDisable()
    {
        Events.instance.RemoveListener<EventTameNewPet>(TameNewPetListener);
        Events.instance.RemoveListener<EventTamePetUpdateHP>(TamePetUpdateHPListener);
    }

    private void TameNewPetListener(EventTameNewPet arg)
    {
        // The earlier object is destroyed first, so repeated new-pet events leave one pet object
        // in the scene.
        RemovePet();
        PlayerPet pet = MyPlayer.instance.pet;
        if (!pet.IsInit || pet.template == null)
            return;

        GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH + pet.template.name);
        // When no prefab is named after the template, an empty object is used instead, so Update
        // still has something to move and the stored position carries on.
        Pet = prefab != null ? Instantiate(prefab, pet.position, pet.rotation) : new GameObject(pet.template.name);
        Pet.transform.position = pet.position;
        Pet.transform.rotation = pet.rotation;
    }

    private void TamePetUpdateHPListener(EventTamePetUpdateHP arg)
    {
        if (!MyPlayer.instance.pet.IsInit)
            RemovePet();
    }

    private void RemovePet()
    {
        if (Pet != null)
            Destroy(Pet);
        Pet = null;
    }

    private void Update()
    {
        PlayerPet pet = MyPlayer.instance.pet;
        if (Pet == null || pet.template == null || UserControlPerson.instance == null)
            return;

        Transform player = UserControlPerson.instance.transform;
        if (pet.isRiding)
        {
            Pet.transform.position = player.position;
            Pet.transform.rotation = player.rotation;
        }
        else
        {
            // Keeps stopping_distance away from the player.
            Vector3 to = player.position - Pet.transform.position;
            // Example: with stopping_distance 3 and the player 10 units away, the target lies 3
            // units short of the player. The pet closes at most 6 units a second toward it, and it
            // stays put once within 3 units.
            float keep = pet.template.properties.stopping_distance;
            if (to.magnitude > keep)
            {
                Vector3 target = player.position - to.normalized * keep;
                Pet.transform.position = Vector3.MoveTowards(Pet.transform.position, target, FOLLOW_SPEED * Time.deltaTime);
                Vector3 flat = new Vector3(to.x, 0, to.z);
                // When the player is straight above or below, there is no horizontal direction, so
                // the facing is left unchanged.
                if (flat.sqrMagnitude > 0.0001f)
                    Pet.transform.rotation = Quaternion.LookRotation(flat);
            }
        }

        // Written back every frame, riding included, so pet.position, where the next new-pet event
        // places the object, follows the scene object.
        pet.position = Pet.transform.position;
        pet.rotation = Pet.transform.rotation;
    }
}
