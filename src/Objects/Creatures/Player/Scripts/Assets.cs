namespace Assets {
}
