/*
 * Declares a callback that receives a list of Reward items as a pack's contents.
 */
using System.Collections.Generic;

public delegate void OnPackOpen(List<Reward> pack_contents);
