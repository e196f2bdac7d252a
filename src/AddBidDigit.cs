using UnityEngine;
using UnityEngine.UI;

public class AddBidDigit : MonoBehaviour {

    public int value;

    private CreateBid bid;

    // Start is called before the first frame update
    void Start() {
        // The digit button must be a direct child of the object holding CreateBid.
        bid = transform.parent.GetComponent<CreateBid>();        
    }

    public void SubmitDigit() {
        bid.SetDigit(value);
    }
}
