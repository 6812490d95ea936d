/*
 * Lists phone contacts. OpenUI shows this object, destroys the old entries and creates one contact
 * element for each PlayerStore client that is shown in the phone book, initialised with that
 * client's dictionary key.
 */
using UnityEngine;

public class PhoneBookUIManager : MonoBehaviour
{
    public GameObject layoutGroup;
    public GameObject contactElementPrefab;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void OpenUI() {
        gameObject.SetActive(true);
        for (int i = layoutGroup.transform.childCount - 1; i >= 0; i--) {
            Destroy(layoutGroup.transform.GetChild(i).gameObject);
        }


        foreach(var pair in PlayerStore.Instance.PhoneClientDict) {
            if (pair.Value.ShownInPhoneBook()) {
                ContactElement contactElement = Instantiate(contactElementPrefab, layoutGroup.transform).GetComponent<ContactElement>();
                contactElement.OnInit(pair.Key);
            }
        }
    }



    public void CloseUI() {
        gameObject.SetActive(false);
    }
}
