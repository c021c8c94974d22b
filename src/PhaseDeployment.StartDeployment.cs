using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class PhaseDeployment : PhaseBase
{
    /// <summary>
    /// Starts the deploying player's turn to muster: the points start at zero against the player's
    /// deployment limit, each army type gets its preview unit from the units the mission cached,
    /// the deployment area opens on the army, and the camera moves to the player's side with the
    /// player's deployment hexes lit. In pass and play this runs again for the second player.
    /// </summary>
    IEnumerator CoroutineStartDeployment()
    {
        _ptsMustered = 0;
        _maxMusterPoints = _deployingPlayer.Data.MaxDeploymentLimit;
        _curSelectedArmyUnit = null;
        _cheapestUnit = int.MaxValue;

        // The preview units are the temp units the mission cached for this player; one per type.
        _tempUnits.Clear();
        List<UnitController> cachedUnits = UnitManager.CachedTempUnits;
        foreach (PlayerArmyUnit armyUnit in _curPlayerArmy)
        {
            _cheapestUnit = Mathf.Min(_cheapestUnit, armyUnit.Cost);

            UnitController previewUnit = cachedUnits == null ? null : cachedUnits.Find(delegate(UnitController unit)
            {
                return unit != null && unit.UnitData.UnitID == armyUnit.Type && unit.UnitData.PlayerID == _deployingPlayer.Data.ID;
            });

            if (previewUnit == null)
            {
                DebugBehaviour.LogWarning("No cached preview unit for " + armyUnit.Type);
                continue;
            }
            _tempUnits[armyUnit.Type] = previewUnit;
        }

        yield return null;

        _gameUI.DeploymentArea.gameObject.SetActive(true);
        _gameUI.DeploymentArea.LoadPlayerDeployments(_curPlayerArmy, _maxMusterPoints - _ptsMustered, _maxMusterPoints, _deployedHeroUnit);
        _gameUI.NotificationArea.TextNotification.ShowText(GetDeploymentMessage(_deployingPlayer));
        UpdatePhaseProgress();

        yield return StartCoroutine(CameraController.Instance.CoroutineAnimateToStartPosition(_deployingPlayer));

        HexBoard.ClearHighlights();
        HexBoard.SetHighlights(GetAllDeployableHexesForPlayer(_deployingPlayer.Data.ID), HexBoard.HexHighlightType.Selectable);
    }
}
