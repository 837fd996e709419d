-- Prosody configuration for the local Jabber server the messenger (002) runs against.
-- Started by prosody.sh beside it; every path is taken from this file's own folder, so the
-- repository can live anywhere. Plain c2s on 127.0.0.1:5222 only, no TLS, no s2s, no http.

local here = ENV_DORRARIA_XMPP_DIR or prosody.paths.config or "."
local data = here .. "/data"

run_as_root = true
data_path = data
pidfile = data .. "/prosody.pid"
certificates = data .. "/certs" -- none: plain connections only
log = {
	{ levels = { min = "info" }, to = "file", filename = data .. "/prosody.log" };
	{ levels = { min = "error" }, to = "file", filename = data .. "/prosody.err" };
}

-- mod_vjud ships with Debian's prosody-modules in /usr/lib/prosody/modules/mod_vjud, which
-- is already on Debian's default plugin path; the extra paths cover other layouts.
-- modules/ beside this file holds mod_vjud_compat (see the component below).
plugin_paths = { here .. "/modules", "/usr/lib/prosody/modules", "/usr/share/prosody-modules", "/usr/local/lib/prosody/modules" }

-- Client connections only, on the loopback interface.
c2s_interfaces = { "127.0.0.1" }
c2s_ports = { 5222 }
s2s_interfaces = { }
s2s_ports = { }
component_ports = { }
http_ports = { }
https_ports = { }
c2s_direct_tls_ports = { }

-- Plain authentication without TLS (a test server on the loopback interface).
c2s_require_encryption = false
s2s_require_encryption = false
allow_unencrypted_plain_auth = true
authentication = "internal_plain"
storage = "internal"

-- In-band registration (XEP-0077); registrations from 127.0.0.1 are not throttled.
allow_registration = true

modules_enabled = {
	"saslauth";   -- SASL PLAIN
	"roster";     -- rosters (RFC 6121)
	"disco";      -- service discovery (XEP-0030)
	"vcard";      -- vcard-temp storage (XEP-0054), read by mod_vjud
	"register";   -- in-band registration (XEP-0077)
	-- presence, message, iq, offline (offline messages) and posix are loaded by default
}

modules_disabled = {
	"s2s";        -- no server-to-server
	"s2s_auth_certs";
	"tls";
}

-- Its disco#items list the subdomain component search.localhost by themselves.
VirtualHost "localhost"

-- User directory (XEP-0055) over the vCards of localhost's users. vjud_mode "all" lists every
-- user who published a vCard (the default "opt-in" would need each user to opt in first).
-- mod_vjud_compat (modules/ beside this file) loads Debian's mod_vjud with a fix for searches
-- that leave the e-mail field empty, which mod_vjud fails to answer under prosody 0.12.
Component "search.localhost" "vjud_compat"
	name = "User search"
	vjud_mode = "all"
	vjud_search_domain = "localhost"
