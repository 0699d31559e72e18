/*
 * Editable holder for BuffConfigs, using BaseEditable's load, save and validation.
 */
using Rpg.Behavior;

public class BuffConfigsEditable : BaseEditable<BuffConfigs> { }
