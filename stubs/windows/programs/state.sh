# Stand-in Windows: the state file shared with libUser32.so (WINDOWS_STATE, else /tmp/windows-state).
# Sourced by the stand-in programs here.
state=${WINDOWS_STATE:-/tmp/windows-state}
state_get() {
    local value
    value=$(grep -m1 "^$1=" "$state" 2>/dev/null | cut -d= -f2-)
    if [ -z "$value" ]; then
        case $1 in
            width) value=1920 ;; height) value=1080 ;; bits) value=32 ;; refresh) value=60 ;;
            dpi) value=96 ;; mouse_speed) value=10 ;; monitor) value="Generic Monitor" ;;
        esac
    fi
    printf '%s' "$value"
}
state_set() {
    touch "$state"
    grep -v "^$1=" "$state" > "$state.new" || true
    printf '%s=%s\n' "$1" "$2" >> "$state.new"
    mv "$state.new" "$state"
}
