/*
 * Places a marker above the networked object nearest to the player, on the input-authority client
 * only. Each frame Update asks FindNearestObject for a target, creates the marker once as a child
 * of this object and passes the target to UpdateUI, or destroys the marker when nothing qualifies.
 * UpdateUI scales and labels the marker and switches its sprite when the player faces the target,
 * retargeting an attached MilitaryMissile at the same time.
 */
using Fusion;
using UnityEngine;
using UnityEngine.UI;

public class RadarUI : NetworkBehaviour
{
    public NetworkObject player;
    public GameObject uiPrefab;
    public float minScale = 0.01f;
    public float maxScale = 1f;
    public float detectionRadius = 3000f;
    public Sprite defaultRadarSprite;
    public Sprite aimRadarSprite;

    private GameObject currentUIInstance;
    private Image radarImage;

    private void Update()
    {
        if (Object.HasInputAuthority)
        {
            NetworkObject nearestObject = FindNearestObject();
            if (nearestObject != null)
            {
                if (currentUIInstance == null)
                {
                    currentUIInstance = Instantiate(uiPrefab, transform);
                    radarImage = currentUIInstance.GetComponentInChildren<Image>();
                }

                UpdateUI(nearestObject);
            }
            else
            {
                if (currentUIInstance != null)
                {
                    Destroy(currentUIInstance);
                }
            }
        }
    }

    public NetworkObject FindNearestObject()
    {
        Collider[] hitColliders = Physics.OverlapSphere(player.transform.position, detectionRadius);
        NetworkObject nearestObject = null;
        // Starting at the radius means only objects whose pivot is strictly closer than
        // detectionRadius can win, so a collider can touch the sphere while its transform lies
        // farther out and still be skipped; null is returned when nothing qualifies.
        float nearestDistance = detectionRadius;

        foreach (var hitCollider in hitColliders)
        {
            GameObject obj = hitCollider.gameObject;

            // 名前が無視対象リストに含まれていないかチェック
            if (!obj.name.StartsWith("ChatSignal") && !obj.name.StartsWith("MonsterGeneration") && !obj.name.StartsWith("leaser") && !obj.name.StartsWith("Collider") && !obj.name.StartsWith("Missile") && !obj.name.StartsWith("Cylinder") && !obj.name.StartsWith("Sphere") && !obj.name.StartsWith("MonsterLaser") && !(obj == player.gameObject))
            {
                // Colliders whose own GameObject has no NetworkObject are ignored, even when a
                // parent carries one.
                NetworkObject networkObject = obj.GetComponent<NetworkObject>();
                if (networkObject != null)
                {
                    float distance = Vector3.Distance(player.transform.position, networkObject.transform.position);
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestObject = networkObject;
                    }
                }
            }
        }

        return nearestObject;
    }

    public void UpdateUI(NetworkObject nearestObject)
    {
        float distance = Vector3.Distance(player.transform.position, nearestObject.transform.position);

        currentUIInstance.transform.position = nearestObject.gameObject.transform.position + Vector3.up * 2f;

        // Lerp clamps its fraction and nearer targets get a smaller marker: at 1500 within a 3000
        // radius the fraction is 0.5 and the scale 0.505.
        float scale = Mathf.Lerp(minScale, maxScale, distance / detectionRadius);
        currentUIInstance.transform.localScale = new Vector3(scale, scale, scale);

        Text radarText = currentUIInstance.GetComponentInChildren<Text>();
        if (radarText != null)
        {
            // The shown figure is ten times the world distance with two decimals, so 123.4 units
            // reads 1234.00.
            distance = distance * 10;
            radarText.text = $"{nearestObject.gameObject.name}\n{distance:F2} KM";
        }

        Vector3 directionToNearestObject = nearestObject.transform.position - player.transform.position;
        // Vector3.Angle is unsigned, so a target within 20 degrees of the player's forward axis on
        // any side counts as aimed.
        float angleToNearestObject = Vector3.Angle(player.transform.forward, directionToNearestObject);
        float aimThreshold = 20f;

        if (angleToNearestObject < aimThreshold)
        {
            radarImage.sprite = aimRadarSprite;
            // When the player object carries a MilitaryMissile, its target is reassigned every
            // frame it stays aimed, keeping its damage and taking the owner name from the
            // SpaceshipController of the object found by the missile's shooterName.
            MilitaryMissile milmissile = player.GetComponent<MilitaryMissile>();
            //シューターによる設定変更
            if (milmissile != null)
            {
                // シューターのGameObjectを取得
                var shooter = GameObject.Find(milmissile.shooterName.ToString());

                if (shooter != null)
                {
                    // シューターのSpaceshipControllerコンポーネントを取得
                    var spaceshipController = shooter.GetComponent<SpaceshipController>();

                    if (spaceshipController != null)
                    {
                        // シューターのNetworkPlayerNameを使って設定を変更
                        milmissile.SetMissileProperties(milmissile.damage, spaceshipController.NetworkPlayerName.ToString(), nearestObject);
                    }
                    else
                    {
                        Debug.LogError("Shooter's SpaceshipController component not found!");
                    }
                }
                else
                {
                    Debug.LogError("Shooter GameObject not found!");
                }
            }
        }
        else
        {
            radarImage.sprite = defaultRadarSprite;
        }
    }


}
