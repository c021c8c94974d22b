/*
 * Modifier type with no members of its own; its behaviour is only what ModifierBase provides.
 */
using UnityEngine;


public class ModifierTutorialBlockLorePower : ModifierBase {




}
