/*
 * Editable holder for NewItemConfigs, using BaseEditable's load, save and validation.
 */
using Rpg.Behavior;

public class NewItemConfigsEditable : BaseEditable<NewItemConfigs>{ }
