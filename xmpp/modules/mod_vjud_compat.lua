-- Loads mod_vjud (user search, XEP-0055, from Debian's prosody-modules) on this component
-- with one fix for prosody 0.12.
--
-- mod_vjud (prosody-modules hg 556bf57d6417) passes its 'email' search field to
-- util.jid.prepped_split even when the field was empty, as the value false; prosody 0.12's
-- split only accepts a string or nil, so every search without an e-mail raised an error and
-- got no answer. mod_vjud keeps a local copy of prepped_split taken when it loads, so it is
-- given a copy that answers nil for anything but a string; the rest of prosody keeps the
-- original function.
local jid = require "util.jid";

local original = jid.prepped_split;
jid.prepped_split = function (s, ...)
	if type(s) ~= "string" then return nil; end
	return original(s, ...);
end
local ok, err = pcall(module.depends, module, "vjud");
jid.prepped_split = original;
if not ok then error(err); end
