/*
 * Shows a unit's health as a 2D pip widget pinned to a 3D anchor. Enabling creates the widget and
 * subscribes to the unit's UnitHealthChanged event; disabling removes the widget, so the next
 * enable builds a fresh one.
 */
using UnityEngine;

public class UnitHealthPips : MonoBehaviour
{
    public GameObject   prefab2DHealth;
    public Transform    HealthPip3DAnchor;
    public UnitController OurUnit;

    private GameUIHealthPips _healthUI;
    
    /// <summary>
    /// Skipped if a widget already exists, which stops a second widget from being stacked on the
    /// same anchor.
    /// </summary>
    private void OnEnable()
    {
        if (_healthUI == null)
        {
            CreateAnchor();
        }
    }
    
    private void OnDisable()
    {
        if (_healthUI != null)
        {
            Anchor2DController.Instance.Remove2DAnchorObject(_healthUI.gameObject);
            // Clearing the reference lets the next OnEnable call CreateAnchor again.
            _healthUI = null;
        }
    }

    private void OnDestroy()
    {
        if (_healthUI != null)
        {
            Anchor2DController.Instance.Remove2DAnchorObject(_healthUI.gameObject);
        }

        if (OurUnit != null)
        {
            OurUnit.UnitHealthChanged -= UpdateHealth;
        }
    }

    private void UpdateHealth(UnitController unit)
    {
        if (_healthUI != null)
        {
            _healthUI.SetHealth(unit.UnitData.CurrentHP, unit.UnitData.MaxHP);
        }
    }

    private void CreateAnchor()
    {
        GameObject healthUIObj = Anchor2DController.Instance.CreateTransformChange2DAnchor(prefab2DHealth, HealthPip3DAnchor);

        if (healthUIObj == null)
        {
            ConsoleNGUI.Log("UnitHealthPips.Start() : Unable to create 2D anchor: " + gameObject.name);
            return;
        }

        _healthUI = healthUIObj.GetComponent<GameUIHealthPips>();

        if (_healthUI == null)
        {
            ConsoleNGUI.Log("UnitHealthPips.Start(): Unable to locate health pips component on obj: " + gameObject.name);
            return;
        }

        Anchor2DController.Instance.SyncScreenObjectToWorldAnchor(healthUIObj);

        if (OurUnit != null)
        {
            // Removing before adding keeps exactly one subscription when the widget is rebuilt on
            // re-enable.
            OurUnit.UnitHealthChanged -= UpdateHealth;
            OurUnit.UnitHealthChanged += UpdateHealth;

            // Pushes the current HP at once instead of waiting for the next change event.
            UpdateHealth(OurUnit);
        }

        _healthUI.gameObject.SetActive(this.gameObject.activeInHierarchy);
    }


}
