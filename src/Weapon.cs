/*
 * Caches the same GameObject's Player at Start; Shoot does nothing unless overridden.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{

    protected Player player;

    void Start()
    {
        player = GetComponent<Player>();
    }

    public virtual void Shoot()
    {
    }

}
