/*
 * Every second after a one-second delay, clones the prefab at this object's pose and pushes it
 * forward with random scatter.
 */
using UnityEngine;

public class Cannon : MonoBehaviour {

    public GameObject cannonPrefab;
    private float shotPower = 150;

    void Start() {

        InvokeRepeating("shoot", 1, 1);

    }

    private void shoot() {

        var x = Random.Range(-0.4f, 0.4f);
        var y = Random.Range(-0.4f, 0.4f);
        var z = Random.Range(-0.4f, 0.4f);

        // Offsets up to 0.4 per axis leave this unnormalized, so force strength varies per shot.
        var shotDirection = transform.forward + new Vector3(x, y, z);

        Debug.Log(shotDirection);

        var go = Instantiate(
            cannonPrefab,
            transform.position,
            transform.rotation
            );

        go.GetComponent<Rigidbody>().AddForce(shotDirection * shotPower);

    }

}
